using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives
{
  /// <summary>
  /// Synthesises the data of a channel whose series is forced, not measured.
  /// </summary>
  public abstract class ChannelDataGenerator
  {
    protected ChannelDataGenerator(DatumDescriptor datum)
    {
      Datum = datum;
    }

    public DatumDescriptor Datum { get; private set; }

    /// <summary>
    /// The series of count points.
    /// </summary>
    public abstract double[] Generate(int count);
  }
}
