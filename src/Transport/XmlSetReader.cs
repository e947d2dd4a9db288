/*
 * Wraps an XML container so that each named child element reads as a nested set, a collection or a
 * value. A collection's children read as items by position, and a missing name yields null instead
 * of throwing.
 */
using System.Linq;
using System.Xml.Linq;

namespace Agilent.B1500.Transport
{
  /// <summary>
  /// Reads settings from XML: a set or a collection is an element, each value or item a child element.
  /// </summary>
  public class XmlSetReader : ISetReader, ICollectionReader
  {
    private readonly XContainer container;

    public XmlSetReader(XContainer container)
    {
      this.container = container;
    }

    public static XmlSetReader Load(string path)
    {
      return new XmlSetReader(XDocument.Load(path));
    }

    /// <summary>
    /// Counts every child element, whatever its name.
    /// </summary>
    public int ItemCount { get { return container.Elements().Count(); } }

    public void Get(string name, ref ISetReader set)
    {
      set = Find(name);
    }

    public void Get<T>(string name, ref IElementReader<T> element)
    {
      // Element returns only the first child with this name, so a repeated name after it is never
      // read.
      XElement x = container.Element(name);
      element = x == null ? null : new XmlValue<T>(x);
    }

    public void Get(string name, ref ICollectionReader collection)
    {
      collection = Find(name);
    }

    public void Get(int index, ref ISetReader item)
    {
      // ElementAt throws ArgumentOutOfRangeException unless index lies from 0 to ItemCount - 1.
      item = new XmlSetReader(container.Elements().ElementAt(index));
    }

    private XmlSetReader Find(string name)
    {
      XElement x = container.Element(name);
      return x == null ? null : new XmlSetReader(x);
    }
  }
}
