/*
 * Reads Base64 settings text back into bytes; malformed text throws FormatException.
 */
using System;

namespace Agilent.B1500.Transport
{
  public class Base64Parser : IParser<byte[]>
  {
    public byte[] Parse(string value)
    {
      return Convert.FromBase64String(value);
    }
  }
}
