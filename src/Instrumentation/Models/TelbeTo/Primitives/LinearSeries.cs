namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// Points of a linear series from start to stop.
  /// </summary>
  public static class LinearSeries
  {
    /// <summary>
    /// The point index of count (count of at least 2).
    /// </summary>
    public static double Sample(double start, double stop, int count, int index)
    {
      return start + (stop - start) * index / (count - 1);
    }
  }
}
