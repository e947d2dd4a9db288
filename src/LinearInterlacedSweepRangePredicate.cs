using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Moves start and stop of a linear staircase onto the sub-grid of one interlace pass: pass k of n starts
  /// k/n of a step after start and ends (n - k)/n of a step before stop, so the passes together fill
  /// n × (steps - 1) + 1 points.
  /// </summary>
  public class LinearInterlacedSweepRangePredicate
  {
    public void Predicate(int stepCount, IIndexer interlacing, ref double start, ref double stop)
    {
      double step = InstrumentalSetting.GetLinearStep(start, stop, stepCount);
      double offset = (double)interlacing.Index / interlacing.Count;
      start += step * offset;
      stop -= step * (1 - offset);
    }
  }
}
