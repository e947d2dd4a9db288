namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes an enum member as its name.
  /// </summary>
  public class EnumTextizer<T> : ITextizer<T>
  {
    public string Textize(T value)
    {
      return value.ToString();
    }
  }
}
