/*
 * Writes a string value unchanged as its settings text.
 */
namespace Agilent.B1500.Transport
{
  public class StringTextizer : ITextizer<string>
  {
    public string Textize(string value)
    {
      return value;
    }
  }
}
