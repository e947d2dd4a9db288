using System.Globalization;

namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes a double so that it reads back exactly.
  /// </summary>
  public class DoubleTextizer : ITextizer<double>
  {
    public string Textize(double value)
    {
      return value.ToString("R", CultureInfo.InvariantCulture);
    }
  }
}
