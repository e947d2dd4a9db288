namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes one value.
  /// </summary>
  public interface IElementWriter<T>
  {
    void Write(ITextizer<T> textizer, T value);
  }
}
