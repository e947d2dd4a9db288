/*
 * Reads an int from settings text in invariant culture. A decimal point or an out-of-range value
 * throws.
 */
using System.Globalization;

namespace Agilent.B1500.Transport
{
  public class IntParser : IParser<int>
  {
    public int Parse(string value)
    {
      return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
    }
  }
}
