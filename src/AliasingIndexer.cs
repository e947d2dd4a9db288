namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// count passes: Index starts at 0 and IndexNext advances it cyclically, giving 0 on the wrap.
  /// </summary>
  public class AliasingIndexer : IIndexer
  {
    private readonly int count;
    private int index;

    public AliasingIndexer(int count)
    {
      this.count = count;
    }

    public int Count { get { return count; } }

    public int Index { get { return index; } }

    public int IndexNext()
    {
      return index = (index + 1) % count;
    }
  }
}
