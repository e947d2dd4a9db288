using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The display scope. A datum the host sets gets the range and units that the settings owning its data give
  /// through the ranging predicate (none and 0 for data no setting owns). Like StopCondition, the interface members
  /// lock on sync and the public ones do not; it sends no commands.
  /// </summary>
  public class ScopeSetting<TX, TY> : InstrumentalSetting, IScopeSetting<TX, TY>
  {
    private readonly IRangePredicate<Sample<IDescriptor, IDescriptor>, TX, TY> ranging;

    public ScopeSetting(ISetupContext context, IRangePredicate<Sample<IDescriptor, IDescriptor>, TX, TY> ranging)
      : base(context)
    {
      this.ranging = ranging;
      Datum = new Sample<IDescriptor, IDescriptor>(new DatumDescriptor(string.Empty), new DatumDescriptor(string.Empty));
      Range = new Range<TX, TY>();
      Unit = new Sample<PhysicalUnit, PhysicalUnit>(PhysicalUnit.None, PhysicalUnit.None);
    }

    Sample<IDescriptor, IDescriptor> IScopeSetting<TX, TY>.Datum
    {
      get { lock (sync) return Datum; }
      set { lock (sync) Follow(value); }
    }

    Range<TX, TY> IScopeSetting<TX, TY>.Range
    {
      get { lock (sync) return Range; }
    }

    Sample<PhysicalUnit, PhysicalUnit> IScopeSetting<TX, TY>.Unit
    {
      get { lock (sync) return Unit; }
    }

    public Sample<IDescriptor, IDescriptor> Datum { get; set; }

    public Range<TX, TY> Range { get; set; }

    public Sample<PhysicalUnit, PhysicalUnit> Unit { get; set; }

    /// <summary>
    /// Takes the scope of the step just read.
    /// </summary>
    public void Assign(Range<TX, TY> range)
    {
      Range = range;
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
    }

    private void Follow(Sample<IDescriptor, IDescriptor> datum)
    {
      Range<TX, TY> range = new Range<TX, TY>();
      Sample<PhysicalUnit, PhysicalUnit> unit = new Sample<PhysicalUnit, PhysicalUnit>(PhysicalUnit.None, PhysicalUnit.None);
      ranging.Predicate(datum, ref range, ref unit);
      Datum = datum;
      Range = range;
      Unit = unit;
    }
  }
}
