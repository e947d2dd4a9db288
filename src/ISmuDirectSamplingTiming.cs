using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The timing of the direct-sampling window of a pulsed measurement.
  /// </summary>
  public interface ISmuDirectSamplingTiming
  {
    IQualifiedDouble SamplingOrigin { get; }
    IQualifiedDouble SamplingEnd { get; }
    IQualifiedDouble ApertureEnd { get; }
    IQualifiedDouble FirstPeakStart { get; }
    IQualifiedDouble LastPeakEnd { get; }
  }
}
