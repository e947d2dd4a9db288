using System.Xml.Linq;

namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Writes settings as XML: each Get appends a child element named as asked, to hold a set, a collection,
  /// a collection item or a value.
  /// </summary>
  public class XmlSetWriter : ISetWriter, ICollectionWriter
  {
    private readonly XContainer container;

    public XmlSetWriter() : this(new XDocument()) { }

    private XmlSetWriter(XContainer container)
    {
      this.container = container;
    }

    /// <summary>
    /// Saves the whole document this writer belongs to.
    /// </summary>
    public void Save(string path)
    {
      container.Document.Save(path);
    }

    public void Get(string name, ref ISetWriter set)
    {
      set = new XmlSetWriter(Add(name));
    }

    public void Get<T>(string name, ref IElementWriter<T> element)
    {
      element = new XmlValue<T>(Add(name));
    }

    public void Get(string name, ref ICollectionWriter collection)
    {
      collection = new XmlSetWriter(Add(name));
    }

    private XElement Add(string name)
    {
      XElement x = new XElement(name);
      container.Add(x);
      return x;
    }
  }
}
