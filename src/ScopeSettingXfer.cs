/*
 * Saves and loads a ScopeSetting under one named entry. Write puts the datum, the range minimum
 * and maximum, and the unit each into its own X, Y sub-entry; Read takes them back in the same
 * layout with matching parsers.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Saves and loads the scope: its datum, range corners and units, an X, Y pair each. Loading fills the scope in
  /// place, since other settings hold it.
  /// </summary>
  public class ScopeSettingXfer
  {
    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ScopeEntry> xfer, ref ScopeSetting<double, double> scope)
    {
      ISetReader set = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref set);
      // Assigning the public Datum skips Follow, so the stored range and unit are kept as written
      // rather than recomputed through the ranging predicate.
      scope.Datum = Read(set, xfer.Entry.Datum, new DescriptorParser());
      // Minimum and Maximum are each a stored X, Y pair, so the range is rebuilt from two points.
      scope.Range = new Range<double, double>(Read(set, xfer.Entry.Minimum, new DoubleParser()), Read(set, xfer.Entry.Maximum, new DoubleParser()));
      scope.Unit = Read(set, xfer.Entry.Unit, new EnumParser<PhysicalUnit>());
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ScopeEntry> xfer, ScopeSetting<double, double> scope)
    {
      ISetWriter set = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref set);
      Write(set, xfer.Entry.Datum, new DescriptorTextizer(), scope.Datum);
      Write(set, xfer.Entry.Minimum, new DoubleTextizer(), scope.Range.Minimum);
      Write(set, xfer.Entry.Maximum, new DoubleTextizer(), scope.Range.Maximum);
      Write(set, xfer.Entry.Unit, new EnumTextizer<PhysicalUnit>(), scope.Unit);
    }

    private static Sample<T, T> Read<T>(ISetReader set, IvTracerSettingXferEntry.SampleEntry entry, IParser<T> parser)
    {
      ISetReader pair = null;
      set.Get(entry.ToString(), ref pair);
      // Each pair lives in its own sub-entry named by the entry, with X and Y as its two fields.
      return new Sample<T, T>(pair.Read(entry.X, parser), pair.Read(entry.Y, parser));
    }

    private static void Write<T>(ISetWriter set, IvTracerSettingXferEntry.SampleEntry entry, ITextizer<T> textizer, Sample<T, T> value)
    {
      ISetWriter pair = null;
      set.Get(entry.ToString(), ref pair);
      pair.Write(entry.X, textizer, value.X);
      pair.Write(entry.Y, textizer, value.Y);
    }
  }
}
