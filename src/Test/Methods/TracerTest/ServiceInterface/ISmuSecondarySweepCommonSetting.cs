using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// Hold time and step count of the secondary sweep, with their choices.
  /// </summary>
  public interface ISmuSecondarySweepCommonSetting
  {
    IQualifiedDouble HoldTime { get; set; }
    IQualifiedDouble[] HoldTimes { get; }
    IQualifiedDouble StepCount { get; set; }
    IQualifiedDouble[] StepCounts { get; }
  }
}
