using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The step measurement: the monitor settings and the step time.
  /// </summary>
  public interface ISmuStepCommonSetting : ISmuMeasurementCommonSetting, ISmuMonitorCommonSetting
  {
    IQualifiedDouble StepTime { get; set; }
    IQualifiedDouble[] StepTimes { get; }
  }
}
