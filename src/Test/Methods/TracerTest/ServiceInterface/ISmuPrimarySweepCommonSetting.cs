using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// Hold time, sweep mode, polarity, step count and interlacing of the primary sweep, with their choices.
  /// </summary>
  public interface ISmuPrimarySweepCommonSetting
  {
    IQualifiedDouble HoldTime { get; set; }
    IQualifiedDouble[] HoldTimes { get; }
    IDescriptor Mode { get; set; }
    IDescriptorSet Modes { get; }
    IDescriptor Polarity { get; set; }
    IDescriptorSet Polarities { get; }
    IQualifiedDouble StepCount { get; set; }
    IQualifiedDouble[] StepCounts { get; }
    IQualifiedDouble InterlacingCount { get; set; }
    IQualifiedDouble[] InterlacingCounts { get; }
  }
}
