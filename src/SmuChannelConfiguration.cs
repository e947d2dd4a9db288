using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The channel list the host edits: every edit, of the list or of one assignment, is handed to the surrogate,
  /// which keeps the other settings in step. A unit takes part once, and the primary and the secondary sweep have
  /// one unit each; a function taken from another assignment gives that one the function it had.
  /// </summary>
  public class SmuChannelConfiguration : ISmuChannelConfiguration, ISmuChannelAssignmentSurrogate
  {
    private readonly ISetupContext context;
    private readonly ISmuChannelConfigurationSurrogate surrogate;
    private readonly List<SmuChannelAssignment> assignments = new List<SmuChannelAssignment>();
    private bool applied;

    public SmuChannelConfiguration(ISetupContext context, ISmuChannelConfigurationSurrogate surrogate)
    {
      this.context = context;
      this.surrogate = surrogate;
    }

    public int Count { get { return assignments.Count; } }

    public SmuChannelAssignment this[int index] { get { return assignments[index]; } }

    /// <summary>
    /// True from SetUp until the list or an assignment changes, or SetDown.
    /// </summary>
    public bool Applied { get { return applied; } }

    public SmuChannelAssignment Insert(int index, SmuDescriptor unit, string vName, string iName, SmuOutputMode mode, SmuOutputFunction function)
    {
      SmuChannelAssignment added = new SmuChannelAssignment(this, unit, vName, iName, mode, function);
      AssertVacancy(added);
      assignments.Insert(index, added);
      applied = false;
      surrogate.ActForInsertion(index, added);
      return added;
    }

    public void RemoveAt(int index)
    {
      SmuChannelAssignment removed = assignments[index];
      assignments.RemoveAt(index);
      applied = false;
      surrogate.ActForRemoval(removed);
    }

    public void Move(int from, int to)
    {
      SmuChannelAssignment moved = assignments[from];
      assignments.RemoveAt(from);
      assignments.Insert(to, moved);
      applied = false;
      surrogate.ActForMovement(from, to);
    }

    public void AlignOutputOrder()
    {
      if (!surrogate.Aligned) surrogate.Align(assignments.ConvertAll(x => x.Unit));
    }

    /// <summary>
    /// Switches the outputs of the assigned units on; offline it throws OfflineOperationException.
    /// </summary>
    public void SetUp()
    {
      Output(true);
    }

    public void SetDown()
    {
      Output(false);
    }

    /// <summary>
    /// Replaces the list by the stored one, so that the units and modes are in the settings before theirs are read.
    /// </summary>
    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ChannelEntry> xfer)
    {
      ICollectionReader items = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref items);
      IvTracerSettingXferEntry.AssignmentEntry entry = xfer.Entry.Assignment;
      StringParser text = new StringParser();
      while (Count > 0) RemoveAt(Count - 1);
      for (int i = 0; i < items.ItemCount; i++)
      {
        ISetReader item = null;
        items.Get(i, ref item);
        Insert(Count, new SmuDescriptor(item.Read(entry.Unit, text)), item.Read(entry.VName, text), item.Read(entry.IName, text),
          item.Read(entry.Mode, new EnumParser<SmuOutputMode>()), item.Read(entry.Function, new EnumParser<SmuOutputFunction>()));
      }
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ChannelEntry> xfer)
    {
      ICollectionWriter items = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref items);
      IvTracerSettingXferEntry.AssignmentEntry entry = xfer.Entry.Assignment;
      StringTextizer text = new StringTextizer();
      foreach (SmuChannelAssignment x in assignments)
      {
        ISetWriter item = null;
        items.Get(entry.ToString(), ref item);
        item.Write(entry.Unit, text, x.Unit.Name);
        item.Write(entry.VName, text, x.VName);
        item.Write(entry.IName, text, x.IName);
        item.Write(entry.Mode, new EnumTextizer<SmuOutputMode>(), x.OutputMode);
        item.Write(entry.Function, new EnumTextizer<SmuOutputFunction>(), x.Function);
      }
    }

    void ISmuChannelAssignmentSurrogate.ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released)
    {
      AssertVacancy(assigned);
      applied = false;
      surrogate.ActForUnitSwap(assigned, released);
    }

    void ISmuChannelAssignmentSurrogate.ActForVNameSwap(SmuChannelAssignment assigned, string released)
    {
      applied = false;
      surrogate.ActForDataNameSwap(assigned.VName, released);
    }

    void ISmuChannelAssignmentSurrogate.ActForINameSwap(SmuChannelAssignment assigned, string released)
    {
      applied = false;
      surrogate.ActForDataNameSwap(assigned.IName, released);
    }

    void ISmuChannelAssignmentSurrogate.ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released)
    {
      applied = false;
      surrogate.ActForModeSwap(assigned, released);
    }

    void ISmuChannelAssignmentSurrogate.ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released)
    {
      SmuChannelAssignment replaced = assignments.Find(x => x != assigned && x.Function == assigned.Function && x.Function != SmuOutputFunction.Vforce);
      applied = false;
      if (replaced == null)
      {
        surrogate.ActForFunctionSwap(assigned, released);
        return;
      }
      replaced.Conform(released);
      surrogate.ActForFunctionSwap(assigned, replaced);
    }

    /// <summary>
    /// Throws ArgumentException for a unit the context lacks or another assignment has, and for a sweep function
    /// another assignment has.
    /// </summary>
    private void AssertVacancy(SmuChannelAssignment a)
    {
      if (a.Unit.IsVirtual) throw new ArgumentException("No such SMU: " + a.Unit.Name);
      InstrumentalSetting.SecureSmu(context, a.Unit);
      if (assignments.Exists(x => x != a && (x.Unit.Equals(a.Unit) || x.Function == a.Function && a.Function != SmuOutputFunction.Vforce)))
        throw new ArgumentException("Assigned already: " + a.Unit.Name);
    }

    /// <summary>
    /// Applied follows the call also offline, where the outputs cannot be switched: the run then goes on with
    /// simulated data instead of setting the configuration up again at every step.
    /// </summary>
    private void Output(bool on)
    {
      applied = on;
      context.Cuio.AssertOnline();
      foreach (SmuChannelAssignment x in assignments)
      {
        Channel channel = InstrumentalSetting.SecureSmu(context, x.Unit).Channel;
        context.Cuios[channel.FrameIndex].Write(new OutpStat { Channel = channel, State = on });
      }
    }
  }
}
