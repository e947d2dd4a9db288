using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The forced series of a sweep channel: steps points from start to stop, linear or logarithmic; a double
  /// sweep runs back from stop to start after each run there.
  /// </summary>
  public class SmuSweepDataGenerator : ChannelDataGenerator
  {
    private readonly SweepMode mode;
    private readonly int steps;
    private readonly double start;
    private readonly double stop;

    public SmuSweepDataGenerator(DatumDescriptor datum, SweepMode mode, int steps, double start, double stop)
      : base(datum)
    {
      this.mode = mode;
      this.steps = steps;
      this.start = start;
      this.stop = stop;
    }

    public override double[] Generate(int count)
    {
      double[] values = new double[count];
      for (int i = 0; i < count; i++)
      {
        int k = i % steps;
        double fraction = steps < 2 ? 0 : (double)((i / steps) % 2 == 0 ? k : steps - 1 - k) / (steps - 1);
        values[i] = mode is LogSweepMode ? start * Math.Pow(stop / start, fraction) : start + (stop - start) * fraction;
      }
      return values;
    }
  }
}
