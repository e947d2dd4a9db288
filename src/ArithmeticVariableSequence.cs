using System;
using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A waveform as an operand at the indexer's X: read, it is interpolated linearly between the samples around X
  /// and held at its ends (NaN when empty); written, a sample at X is appended.
  /// </summary>
  public class ArithmeticVariableSequence<T> : IArithmeticOperand where T : IConvertible
  {
    private readonly ArithmeticVariableIndexer<T> indexer;
    private readonly IArithmeticSamplerBuffer<T, double> buffer;

    public ArithmeticVariableSequence(ArithmeticVariableIndexer<T> indexer, IArithmeticSamplerBuffer<T, double> buffer)
    {
      this.indexer = indexer;
      this.buffer = buffer;
    }

    public double Value
    {
      get
      {
        IList<Sample<T, double>> samples = buffer.Samples;
        double x = Convert.ToDouble(indexer.Index);
        int low = 0, high = samples.Count;
        while (low < high)
        {
          int middle = (low + high) / 2;
          if (Convert.ToDouble(samples[middle].X) < x) low = middle + 1; else high = middle;
        }
        if (samples.Count == 0) return double.NaN;
        if (low == samples.Count) return samples[low - 1].Y;
        if (low == 0 || Convert.ToDouble(samples[low].X) == x) return samples[low].Y;
        double x0 = Convert.ToDouble(samples[low - 1].X);
        return LinearInterpolation.Interpolate(x - x0, samples[low - 1].Y, samples[low].Y, Convert.ToDouble(samples[low].X) - x0);
      }
      set
      {
        buffer.Samples.Add(new Sample<T, double>(indexer.Index, value));
      }
    }
  }
}
