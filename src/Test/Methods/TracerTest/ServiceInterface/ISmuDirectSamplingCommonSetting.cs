using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The direct-sampling window in seconds.
  /// </summary>
  public interface ISmuDirectSamplingCommonSetting
  {
    IQualifiedDouble Delay { get; }
    IQualifiedDouble Duration { get; }
  }
}
