namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A settings reader or writer paired with the entry to transfer through it.
  /// </summary>
  public class XferArgs<TIO, TEntry>
  {
    public XferArgs(TIO io, TEntry entry)
    {
      IO = io;
      Entry = entry;
    }

    public TIO IO { get; private set; }

    public TEntry Entry { get; private set; }
  }
}
