using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The timing of a channel that does not pulse: no peak (double.MaxValue, which the pulse common setting
  /// skips) and no minimum period.
  /// </summary>
  public class NullSmuPulseChannelTiming : ISmuPulseChannelTiming
  {
    public IQualifiedDouble PeakStart { get { return new FullScaleQualifiedDouble(double.MaxValue); } }

    public IQualifiedDouble PeakEnd { get { return new FullScaleQualifiedDouble(double.MaxValue); } }

    public IQualifiedDouble MinPeriod { get { return new FullScaleQualifiedDouble(0); } }
  }
}
