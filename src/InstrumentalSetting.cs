using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Base of every setting: it collects its commands (CollectSetting), sends them all (SetUp) or only those
  /// changed since they were last sent (CollectUpdates), and publishes its high-voltage status.
  /// </summary>
  public abstract class InstrumentalSetting : IInstrumentalSetting
  {
    protected readonly object sync = new object();

    protected InstrumentalSetting(ISetupContext context)
    {
      Context = context;
    }

    protected ISetupContext Context { get; private set; }

    public virtual bool IsHighVoltage { get { return false; } }

    /// <summary>
    /// Appends this setting's commands and returns how many it appended.
    /// </summary>
    public int Collect(List<ICommandCache> commands)
    {
      int count = commands.Count;
      CollectSetting(commands);
      return commands.Count - count;
    }

    /// <summary>
    /// Appends only the commands not sent since they last changed and returns how many; marks nothing as sent.
    /// </summary>
    public int CollectUpdates(List<ICommandCache> commands)
    {
      List<ICommandCache> updates = new List<ICommandCache>();
      CollectSetting(updates);
      updates.RemoveAll(x => x.Cached);
      commands.AddRange(updates);
      return updates.Count;
    }

    public void SetUp()
    {
      ApplySetting();
    }

    public virtual void UpdateHighVoltageStatus()
    {
    }

    /// <summary>
    /// Sends every command of the setting to the control unit of its frame.
    /// </summary>
    protected virtual void ApplySetting()
    {
      List<ICommandCache> commands = new List<ICommandCache>();
      CollectSetting(commands);
      foreach (ICommandCache x in commands)
      {
        ICommand command = x.Cache();
        Context.Cuios[command.Channel.FrameIndex].Write(command);
      }
    }

    protected abstract void CollectSetting(List<ICommandCache> commands);

    protected void UpdateHighVoltagePort(ChannelUnitPort port, bool isHighVoltage)
    {
      Context.HighVoltagePorts[port] = isHighVoltage;
    }

    /// <summary>
    /// The context's SMU of that descriptor; the virtual descriptor gives a unit on no channel.
    /// </summary>
    public static Smu SecureSmu(ISetupContext context, SmuDescriptor unit)
    {
      if (unit.IsVirtual) return new Smu(unit, Channel.Null, new SmuTraits());
      foreach (Smu x in context.Smus) if (x.Descriptor.Equals(unit)) return x;
      throw new ArgumentException("No such SMU: " + unit.Name);
    }

    public static IQualifiedDouble Qualify(double value, double resolution)
    {
      return new QualifiedDouble(Round(value, resolution), resolution);
    }

    public static IQualifiedDouble CreateInvalidQualifiedDouble()
    {
      return new FullScaleQualifiedDouble(double.NaN);
    }

    /// <summary>
    /// The value rounded to a multiple of the resolution; a resolution of 0 leaves it as is.
    /// </summary>
    public static double Round(double value, double resolution)
    {
      return resolution == 0 ? value : Math.Round(value / resolution) * resolution;
    }

    public static int Clip(int value, int minimum, int maximum)
    {
      return Math.Min(Math.Max(value, minimum), maximum);
    }

    public static double Clip(double value, double minimum, double maximum)
    {
      return Math.Min(Math.Max(value, minimum), maximum);
    }

    /// <summary>
    /// The value with its magnitude limited to that of the limit, sign kept.
    /// </summary>
    public static double AbsClip(double value, double limit)
    {
      return Math.Sign(value) * Math.Min(Math.Abs(value), Math.Abs(limit));
    }

    /// <summary>
    /// The argument of the larger magnitude, sign kept.
    /// </summary>
    public static double AbsMax(double a, double b)
    {
      return Math.Abs(a) >= Math.Abs(b) ? a : b;
    }

    public static IQualifiedDouble AbsMax(IQualifiedDouble a, IQualifiedDouble b)
    {
      return AbsMax(a.Value, b.Value) == a.Value ? a : b;
    }

    public static double AbsMin(double a, double b)
    {
      return AbsMax(a, b) == a ? b : a;
    }

    /// <summary>
    /// Widens [minimum, maximum] to cover -value to +value.
    /// </summary>
    public static void Map(double value, ref double minimum, ref double maximum)
    {
      Map(-value, value, ref minimum, ref maximum);
    }

    /// <summary>
    /// Widens [minimum, maximum] to cover a and b.
    /// </summary>
    public static void Map(double a, double b, ref double minimum, ref double maximum)
    {
      minimum = Math.Min(minimum, Math.Min(a, b));
      maximum = Math.Max(maximum, Math.Max(a, b));
    }

    /// <summary>
    /// Widens [minimum, maximum] to the signed range of a sweep from start to stop: from 0 to the end of the
    /// larger magnitude when both ends share a sign, else both polarities.
    /// </summary>
    public static void MapSweep(double start, double stop, double range, ref double minimum, ref double maximum)
    {
      Map(start * stop >= 0 ? 0 : Math.Sign(AbsMin(start, stop)) * range, Math.Sign(AbsMax(start, stop)) * range, ref minimum, ref maximum);
    }

    /// <summary>
    /// Widens an axis whose datum name the setting owns to what it can reach and sets that axis's unit; false
    /// for a name it does not own.
    /// </summary>
    protected delegate bool AxisPredicate(string name, ref double minimum, ref double maximum, ref PhysicalUnit unit);

    /// <summary>
    /// Applies the axis predicate to the X and to the Y datum; true when it claimed an axis. A claimed axis is
    /// replaced by what the predicate widens the empty range (0, 0) to; an axis not claimed keeps its bounds.
    /// </summary>
    protected static bool PredicateAxes(Sample<string, string> data, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit, AxisPredicate axis)
    {
      double xMin = 0, xMax = 0, yMin = 0, yMax = 0;
      PhysicalUnit x = unit.X, y = unit.Y;
      bool byX = axis(data.X, ref xMin, ref xMax, ref x), byY = axis(data.Y, ref yMin, ref yMax, ref y);
      if (!(byX || byY)) return false;
      if (!byX) { xMin = range.Minimum.X; xMax = range.Maximum.X; }
      if (!byY) { yMin = range.Minimum.Y; yMax = range.Maximum.Y; }
      range = new Range<double, double>(new Sample<double, double>(xMin, yMin), new Sample<double, double>(xMax, yMax));
      unit = new Sample<PhysicalUnit, PhysicalUnit>(x, y);
      return true;
    }

    /// <summary>
    /// The step of a linear staircase of count points; 0 below two points.
    /// </summary>
    public static double GetLinearStep(double start, double stop, int count)
    {
      return count < 2 ? 0 : (stop - start) / (count - 1);
    }

    public static IDescriptorSet CreateDescriptorSet(params string[] names)
    {
      DescriptorSet set = new DescriptorSet();
      foreach (string x in names) set.Add(new Descriptor(x));
      return set;
    }

    /// <summary>
    /// A handler that does nothing, so that events can be raised without a null check.
    /// </summary>
    public static void Fallback(object sender, EventArgs e)
    {
    }
  }
}
