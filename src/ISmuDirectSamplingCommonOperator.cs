using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The direct sampling shared by all channels as the tracer drives it; each verb returns the operator.
  /// </summary>
  public interface ISmuDirectSamplingCommonOperator : ISmuDirectSamplingCommonSetting
  {
    ISmuDirectSamplingCommonOperator PresetArming(SmuDirectSamplingTriggerOperator trigger);
    ISmuDirectSamplingCommonOperator Charge(SmuDirectSamplingEnumeration enumeration);
    ISmuDirectSamplingCommonOperator Resume();
    ISmuDirectSamplingCommonOperator Suspend();
    ISmuDirectSamplingCommonOperator Sync();
    ISmuDirectSamplingCommonOperator Index();
    ISmuDirectSamplingCommonOperator Unindex();
  }
}
