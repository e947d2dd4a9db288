namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes a value as settings text.
  /// </summary>
  public interface ITextizer<T>
  {
    string Textize(T value);
  }
}
