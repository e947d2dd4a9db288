using System;

namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads an enum member by its name.
  /// </summary>
  public class EnumParser<T> : IParser<T>
  {
    public T Parse(string value)
    {
      return (T)Enum.Parse(typeof(T), value);
    }
  }
}
