namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public static class Xfer
  {
    public static XferArgs<TIO, TEntry> Argue<TIO, TEntry>(this TIO io, TEntry entry)
    {
      return new XferArgs<TIO, TEntry>(io, entry);
    }
  }
}
