namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads a value from its settings text.
  /// </summary>
  public interface IParser<T>
  {
    T Parse(string value);
  }
}
