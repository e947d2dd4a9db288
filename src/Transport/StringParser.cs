/*
 * Passes the settings text through unchanged as the string value.
 */
namespace Agilent.B1500.Transport
{
  public class StringParser : IParser<string>
  {
    public string Parse(string value)
    {
      return value;
    }
  }
}
