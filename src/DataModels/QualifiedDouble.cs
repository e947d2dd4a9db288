using System.Globalization;

namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A value with its resolution.
  /// </summary>
  public class QualifiedDouble : IQualifiedDouble
  {
    public QualifiedDouble(double value, double resolution)
    {
      Value = value;
      Resolution = resolution;
    }

    public double Value { get; set; }

    public double Resolution { get; private set; }

    /// <summary>
    /// Round-trip format in the invariant culture, so the text parses back to the same double; the
    /// resolution is not written.
    /// </summary>
    public override string ToString()
    {
      return Value.ToString("R", CultureInfo.InvariantCulture);
    }
  }
}
