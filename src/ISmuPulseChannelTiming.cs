using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's pulse peak start and end, and the smallest period its pulse allows.
  /// </summary>
  public interface ISmuPulseChannelTiming
  {
    IQualifiedDouble PeakStart { get; }
    IQualifiedDouble PeakEnd { get; }
    IQualifiedDouble MinPeriod { get; }
  }
}
