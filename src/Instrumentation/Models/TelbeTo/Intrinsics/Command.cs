using System;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A command buffer with its cache: Cached is true while the buffer equals what the last Cache() marked as sent.
  /// A copy has its own buffer and starts with the cache state of its source.
  /// </summary>
  public class Command<T> : ICommandCache, ICloneable where T : ScpiCommand, new()
  {
    private T buffer;
    private T sent;

    public Command()
    {
      buffer = new T();
    }

    public Command(Command<T> source)
    {
      buffer = (T)source.buffer.Copy();
      sent = source.sent;
    }

    public T Buffer { get { return buffer; } }

    public bool Cached { get { return buffer.ContentEquals(sent); } }

    /// <summary>
    /// Marks the buffer as sent.
    /// </summary>
    public Command<T> Cache()
    {
      sent = (T)buffer.Copy();
      return this;
    }

    ICommand ICommandCache.Cache()
    {
      return Cache().sent;
    }

    public Command<T> ClearCache()
    {
      sent = null;
      return this;
    }

    public bool BufferEquals(Command<T> other)
    {
      return other != null && buffer.ContentEquals(other.buffer);
    }

    public Command<T> Clone()
    {
      return new Command<T>(this);
    }

    object ICloneable.Clone()
    {
      return Clone();
    }
  }
}
