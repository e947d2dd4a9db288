using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public static class Xfer
  {
    public static XferArgs<TIO, TEntry> Argue<TIO, TEntry>(this TIO io, TEntry entry)
    {
      return new XferArgs<TIO, TEntry>(io, entry);
    }

    /// <summary>
    /// The value of the element of set named by entry, read with parser; default when set has no such element.
    /// </summary>
    public static T Read<T>(this ISetReader set, object entry, IParser<T> parser)
    {
      IElementReader<T> element = null;
      set.Get(entry.ToString(), ref element);
      return element == null ? default(T) : element.Read(parser);
    }

    /// <summary>
    /// Writes value as the element of set named by entry, unless it is null (a data name not given).
    /// </summary>
    public static void Write<T>(this ISetWriter set, object entry, ITextizer<T> textizer, T value)
    {
      if (value == null) return;
      IElementWriter<T> element = null;
      set.Get(entry.ToString(), ref element);
      element.Write(textizer, value);
    }
  }
}
