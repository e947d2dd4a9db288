using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Keeps the settings in step with the channel list: a Staircase unit is the primary sweep's channel, a Sweep unit
  /// the secondary sweep's, each Vforce unit a bias channel, the bias list in the order of the list. The primary's
  /// mode also switches the primary sweep and the measurement between step and pulse. Aligned is true from Align
  /// until the next change of the list.
  /// </summary>
  public class SmuChannelConfigurationSurrogate : ISmuChannelConfigurationSurrogate
  {
    private readonly ScopeSetting<double, double> scope;
    private readonly SmuCommonSetting common;
    private readonly SmuPrimarySweepSetting primary;
    private readonly SmuSecondarySweepSetting secondary;
    private readonly SmuBiasSetting bias;
    private readonly ArithmeticOperationSetting arithmetics;
    private readonly List<SmuChannelAssignment> assignments = new List<SmuChannelAssignment>();
    private bool aligned;

    public SmuChannelConfigurationSurrogate(ScopeSetting<double, double> scope, SmuCommonSetting common, SmuPrimarySweepSetting primary,
      SmuSecondarySweepSetting secondary, SmuBiasSetting bias, ArithmeticOperationSetting arithmetics)
    {
      this.scope = scope;
      this.common = common;
      this.primary = primary;
      this.secondary = secondary;
      this.bias = bias;
      this.arithmetics = arithmetics;
    }

    public bool Aligned { get { return aligned; } }

    /// <summary>
    /// Orders the bias list as the units are ordered and gives each channel its place as output order.
    /// </summary>
    public void Align(List<SmuDescriptor> order)
    {
      Order(order);
      foreach (SmuChannelAssignment x in assignments) Channel(x.Function, x.Unit).AssignOutputOrder(order.IndexOf(x.Unit) + 1);
      aligned = true;
    }

    public void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released)
    {
      Channel(assigned.Function, released).Assign(assigned.Unit).Assign(Fit(assigned));
    }

    /// <summary>
    /// Renames the scope's datum and the arithmetic operands of that name, and names every channel as its assignment does.
    /// </summary>
    public void ActForDataNameSwap(string assigned, string released)
    {
      arithmetics.Rename(released, assigned);
      IDescriptor name = new DatumDescriptor(released);
      Sample<IDescriptor, IDescriptor> datum = scope.Datum;
      if (name.Equals(datum.X)) datum.X = new DatumDescriptor(assigned);
      if (name.Equals(datum.Y)) datum.Y = new DatumDescriptor(assigned);
      foreach (SmuChannelAssignment x in assignments) Name(x.Function, x.Unit, x.VName, x.IName);
    }

    public void ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released)
    {
      Channel(assigned.Function, assigned.Unit).Assign(Fit(assigned));
      Pulse(assigned);
    }

    public void ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released)
    {
      Release(assigned.Unit, released);
      Establish(assigned);
    }

    /// <summary>
    /// The two assignments have exchanged their functions.
    /// </summary>
    public void ActForFunctionSwap(SmuChannelAssignment assigned, SmuChannelAssignment replaced)
    {
      Release(assigned.Unit, replaced.Function);
      Release(replaced.Unit, assigned.Function);
      Establish(assigned);
      Establish(replaced);
    }

    public void ActForInsertion(int index, SmuChannelAssignment added)
    {
      assignments.Insert(index, added);
      Establish(added);
    }

    public void ActForRemoval(SmuChannelAssignment removed)
    {
      assignments.Remove(removed);
      Release(removed.Unit, removed.Function);
      Follow();
    }

    public void ActForMovement(int from, int to)
    {
      SmuChannelAssignment moved = assignments[from];
      assignments.RemoveAt(from);
      assignments.Insert(to, moved);
      Follow();
    }

    private void Establish(SmuChannelAssignment a)
    {
      if (a.Function == SmuOutputFunction.Vforce) bias.Add(a.Unit, Fit(a));
      else Channel(a.Function, a.Unit).Assign(a.Unit).Assign(Fit(a));
      Name(a.Function, a.Unit, a.VName, a.IName);
      Pulse(a);
      Follow();
    }

    /// <summary>
    /// Takes the unit off its function: a sweep is left with the virtual unit and no data names (the primary unpulsed), a
    /// bias channel is removed.
    /// </summary>
    private void Release(SmuDescriptor unit, SmuOutputFunction function)
    {
      if (function == SmuOutputFunction.Staircase) primary.Pulsed = common.Pulsed = false;
      if (function == SmuOutputFunction.Vforce)
      {
        bias.RemoveAt(bias.IndexOf(unit));
        return;
      }
      Name(function, unit, null, null);
      Channel(function, unit).Assign(SmuDescriptor.CreateVirtual());
    }

    private void Pulse(SmuChannelAssignment a)
    {
      if (a.Function != SmuOutputFunction.Staircase) return;
      SmuOutputMode mode = Fit(a);
      primary.Pulsed = common.Pulsed = mode == SmuOutputMode.VPulse || mode == SmuOutputMode.IPulse;
    }

    /// <summary>
    /// Puts the bias list back in the order of the list; the output orders wait for Align.
    /// </summary>
    private void Follow()
    {
      Order(assignments.ConvertAll(x => x.Unit));
      aligned = false;
    }

    private void Order(List<SmuDescriptor> order)
    {
      int place = 0;
      foreach (SmuDescriptor x in order)
      {
        int i = bias.IndexOf(x);
        if (i >= 0) bias.Swap(place++, i);
      }
    }

    private ISmuChannelUnitSetting Channel(SmuOutputFunction function, SmuDescriptor unit)
    {
      switch (function)
      {
        case SmuOutputFunction.Staircase: return primary.Channel;
        case SmuOutputFunction.Sweep: return secondary.Channel;
        default: return bias[unit];
      }
    }

    private void Name(SmuOutputFunction function, SmuDescriptor unit, string vName, string iName)
    {
      switch (function)
      {
        case SmuOutputFunction.Staircase: Name(primary.Channel, vName, iName); break;
        case SmuOutputFunction.Sweep: Name(secondary.Channel, vName, iName); break;
        default: Name(bias[unit], vName, iName); break;
      }
    }

    private static void Name<T>(SmuChannelSetting<T> channel, string vName, string iName)
    {
      channel.VName = vName;
      channel.IName = iName;
    }

    /// <summary>
    /// The assignment's mode as its function's channel names it: the sweeps take Voltage, Current, VPulse, IPulse,
    /// the bias the stepping and pulsing names of the same four, which the enum lists next in that order.
    /// </summary>
    private static SmuOutputMode Fit(SmuChannelAssignment a)
    {
      int mode = (int)a.OutputMode, family = (int)SmuOutputMode.VoltageStepping;
      if (mode >= 2 * family) return a.OutputMode;
      return (SmuOutputMode)(mode % family + (a.Function == SmuOutputFunction.Vforce ? family : 0));
    }
  }
}
