using System.Xml.Linq;

namespace Agilent.B1500.Transport
{
  /// <summary>
  /// One value of the XML settings: the text of its element.
  /// </summary>
  public class XmlValue<T> : IElementReader<T>, IElementWriter<T>
  {
    private readonly XElement element;

    public XmlValue(XElement element)
    {
      this.element = element;
    }

    public T Read(IParser<T> parser)
    {
      return parser.Parse(element.Value);
    }

    public void Write(ITextizer<T> textizer, T value)
    {
      element.Value = textizer.Textize(value);
    }
  }
}
