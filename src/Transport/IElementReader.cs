namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads one value.
  /// </summary>
  public interface IElementReader<T>
  {
    T Read(IParser<T> parser);
  }
}
