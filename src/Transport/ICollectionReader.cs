namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads the items of a collection of sets by index.
  /// </summary>
  public interface ICollectionReader
  {
    int ItemCount { get; }

    void Get(int index, ref ISetReader item);
  }
}
