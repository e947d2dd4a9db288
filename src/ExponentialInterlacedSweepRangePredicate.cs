using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The logarithmic twin of LinearInterlacedSweepRangePredicate: the pass offsets are fractions of the step
  /// ratio.
  /// </summary>
  public class ExponentialInterlacedSweepRangePredicate
  {
    public void Predicate(int stepCount, IIndexer interlacing, ref double start, ref double stop)
    {
      double ratio = stepCount < 2 ? 1 : Math.Pow(stop / start, 1d / (stepCount - 1));
      double offset = (double)interlacing.Index / interlacing.Count;
      start *= Math.Pow(ratio, offset);
      stop /= Math.Pow(ratio, 1 - offset);
    }
  }
}
