namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A single pass: Count 1, Index 0.
  /// </summary>
  public class NullIndexer : IIndexer
  {
    public int Count { get { return 1; } }

    public int Index { get { return 0; } }

    public int IndexNext()
    {
      return 0;
    }
  }
}
