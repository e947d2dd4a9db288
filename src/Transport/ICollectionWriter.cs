namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes a collection of sets: each Get appends a new item.
  /// </summary>
  public interface ICollectionWriter
  {
    void Get(string name, ref ISetWriter item);
  }
}
