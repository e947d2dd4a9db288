using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Finds a sample that lies in the stop range (bounds included), as the stop condition stood when the finder was
  /// made; with no stop range it finds nothing.
  /// </summary>
  public class StopRangeFinder : IExtendedSampleFinder<IQualifiedDouble>
  {
    private readonly Range<double, double> range;

    public StopRangeFinder(IStopCondition<double, double> condition)
    {
      this.range = condition.IsNull ? null : condition.StopRange;
    }

    public bool Found { get; private set; }

    public ExtendedSample<IQualifiedDouble> Find(ExtendedSample<IQualifiedDouble> sample)
    {
      double x = sample.X.Value, y = sample.Y.Value;
      Found |= range != null && range.Minimum.X <= x && x <= range.Maximum.X && range.Minimum.Y <= y && y <= range.Maximum.Y;
      return sample;
    }
  }
}
