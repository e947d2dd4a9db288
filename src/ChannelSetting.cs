using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A setting bound to one unit. Assign stores the new unit, then lets the setting conform to it; the
  /// constructors call nothing overridable, as the derived fields are not built yet.
  /// </summary>
  public abstract class ChannelSetting<TUnit> : InstrumentalSetting
  {
    protected TUnit unit;

    /// <summary>
    /// The control units of the frames, indexed by frame.
    /// </summary>
    protected ControlUnitIOCollection cuios;

    protected ChannelSetting(ISetupContext context, TUnit unit)
      : base(context)
    {
      this.unit = unit;
      this.cuios = context.Cuios;
    }

    protected ChannelSetting(ChannelSetting<TUnit> x)
      : this(x.Context, x.unit)
    {
    }

    public TUnit Unit { get { return unit; } }

    public void Assign(TUnit unit)
    {
      this.unit = unit;
      ConformToUnit(unit);
    }

    protected static TUnit GetUnit(ChannelSetting<TUnit> x)
    {
      return x.unit;
    }

    protected abstract void ConformToUnit(TUnit unit);
  }
}
