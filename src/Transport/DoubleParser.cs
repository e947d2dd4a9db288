/*
 * Reads a double from settings text in invariant culture. Exponents and a sign are allowed, but
 * thousands separators are not.
 */
using System.Globalization;

namespace Agilent.B1500.Transport
{
  public class DoubleParser : IParser<double>
  {
    public double Parse(string value)
    {
      return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
  }
}
