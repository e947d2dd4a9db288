using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The pulsed measurement: the monitor settings and the pulse period.
  /// </summary>
  public interface ISmuPulseCommonSetting : ISmuMonitorCommonSetting
  {
    IQualifiedDouble PulsePeriod { get; set; }
    IQualifiedDouble[] PulsePeriods { get; }
  }
}
