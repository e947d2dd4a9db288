namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes a set of settings; each Get creates what it names.
  /// </summary>
  public interface ISetWriter
  {
    void Get(string name, ref ISetWriter set);

    void Get<T>(string name, ref IElementWriter<T> element);

    void Get(string name, ref ICollectionWriter collection);
  }
}
