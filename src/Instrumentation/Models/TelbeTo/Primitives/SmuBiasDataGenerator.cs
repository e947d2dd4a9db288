using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The series of a bias channel: its constant source value as the unit outputs it, at the resolution of its range.
  /// </summary>
  public abstract class SmuBiasDataGenerator : ChannelDataGenerator
  {
    private readonly double value;

    protected SmuBiasDataGenerator(DatumDescriptor datum, double source, double resolution)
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
