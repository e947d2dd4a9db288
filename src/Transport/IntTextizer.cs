/*
 * Writes an int as invariant-culture digits, which the int parser reads back.
 */
using System.Globalization;

namespace Agilent.B1500.Transport
{
  public class IntTextizer : ITextizer<int>
  {
    public string Textize(int value)
    {
      return value.ToString(CultureInfo.InvariantCulture);
    }
  }
}
