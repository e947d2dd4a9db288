namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads a set of settings; each Get leaves the reference null when the name is absent.
  /// </summary>
  public interface ISetReader
  {
    void Get(string name, ref ISetReader set);

    void Get<T>(string name, ref IElementReader<T> element);

    void Get(string name, ref ICollectionReader collection);
  }
}
