using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The voltage series of a voltage bias channel: its source value as the unit outputs it, at the resolution
  /// of the range the ranging picks for it.
  /// </summary>
  public class SmuVBiasDataGenerator : ChannelDataGenerator
  {
    private readonly double value;

    public SmuVBiasDataGenerator(DatumDescriptor vDatum, SmuTraits traits, SmuVsRanging range, double source)
      : this(vDatum, source, traits.GetVsRange(range, source).Resolution)
    {
    }

    protected SmuVBiasDataGenerator(DatumDescriptor datum, double source, double resolution)
      : base(datum)
    {
      value = Math.Round(source / resolution) * resolution;
    }

    public override double[] Generate(int count)
    {
      double[] values = new double[count];
      Array.Fill(values, value);
      return values;
    }
  }
}
