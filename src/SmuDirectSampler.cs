using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Samples one unit's voltage and current against time through its Monitor; the derived class tells which
  /// decoded side is the compliance side and which the force side. The unit records every 2 µs over the preset
  /// window (:SENS:SAMP); the buffer holds the last step's record, timed from the start of the recorded period.
  /// </summary>
  public abstract class SmuDirectSampler : ChannelSetting<Smu>, ISmuDirectSampler
  {
    private const double interval = 2e-6;
    private const int timeout = 1000;

    private readonly List<Sample<IQualifiedDouble, IQualifiedDouble>> voltage = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
    private readonly List<Sample<IQualifiedDouble, IQualifiedDouble>> current = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
    private readonly Command<SensSampStat> state = new Command<SensSampStat>();
    private readonly Command<SensSampDel> delay = new Command<SensSampDel>();
    private readonly Command<SensSampTim> period = new Command<SensSampTim>();
    private readonly Command<SensSampPoin> points = new Command<SensSampPoin>();
    private double origin;

    protected SmuDirectSampler(ISetupContext context, Smu smu)
      : base(context, smu)
    {
      period.Buffer.Interval = interval;
      Retarget(smu);
    }

    protected abstract DataFmtIEEE754Reader Monitor { get; }

    public IList<Sample<double, double>> Voltage { get { return Copy(voltage); } }

    public IList<Sample<double, double>> Current { get { return Copy(current); } }

    protected abstract void Sample(IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide, IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage, IList<Sample<IQualifiedDouble, IQualifiedDouble>> current);

    protected override void ConformToUnit(Smu unit)
    {
      Retarget(unit);
    }

    /// <summary>
    /// The state, and the record's place while on.
    /// </summary>
    protected override void CollectSetting(List<ICommandCache> commands)
    {
      commands.Add(state);
      if (state.Buffer.State) commands.AddRange(new ICommandCache[] { delay, period, points });
    }

    public void Switch(bool on)
    {
      lock (sync) state.Buffer.State = on;
    }

    public void Preset(double offset, double delay, double duration)
    {
      lock (sync)
      {
        origin = delay;
        this.delay.Buffer.Delay = offset + delay;
        points.Buffer.Points = LinearInterpolation.Divide(duration, interval) + 1;
      }
    }

    /// <summary>
    /// Data is pending when the unit was last sent the state on.
    /// </summary>
    public bool Flush()
    {
      lock (sync) return state.Cached && state.Buffer.State;
    }

    /// <summary>
    /// Replaces the buffer with the unit's record; an aborted read leaves it as it was.
    /// </summary>
    public void Feed()
    {
      double[][] values = Monitor.Read(timeout);
      if (values == null) return;
      lock (sync)
      {
        voltage.Clear();
        current.Clear();
        for (int i = 0; i < values[0].Length && i < values[1].Length; i++)
          Sample(new FullScaleQualifiedDouble(origin + i * interval), new FullScaleQualifiedDouble(values[0][i]), new FullScaleQualifiedDouble(values[1][i]), voltage, current);
      }
    }

    protected static ChannelDataDecoder CreateVmDataDecoder(Smu smu)
    {
      return new ChannelDataDecoder(smu.Channel, "SAMP:" + ChannelDataDecoder.Voltage, new DatumDescriptor(smu.Descriptor.Name));
    }

    protected static ChannelDataDecoder CreateImDataDecoder(Smu smu)
    {
      return new ChannelDataDecoder(smu.Channel, "SAMP:" + ChannelDataDecoder.Current, new DatumDescriptor(smu.Descriptor.Name));
    }

    private void Retarget(Smu unit)
    {
      state.Buffer.Channel = delay.Buffer.Channel = period.Buffer.Channel = points.Buffer.Channel = unit.Channel;
    }

    private IList<Sample<double, double>> Copy(List<Sample<IQualifiedDouble, IQualifiedDouble>> samples)
    {
      lock (sync) return samples.Select(x => new Sample<double, double>(x.X.Value, x.Y.Value)).ToList();
    }
  }
}
