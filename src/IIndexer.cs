namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A pass index that runs from 0 to Count - 1; IndexNext advances it cyclically and returns the new index.
  /// </summary>
  public interface IIndexer
  {
    int Count { get; }
    int Index { get; }
    int IndexNext();
  }
}
