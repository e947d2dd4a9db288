/*
 * Writes a byte array as Base64 text, which the Base64 parser reads back.
 */
using System;

namespace Agilent.B1500.Transport
{
  public class Base64Textizer : ITextizer<byte[]>
  {
    public string Textize(byte[] value)
    {
      return Convert.ToBase64String(value);
    }
  }
}
