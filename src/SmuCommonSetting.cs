using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The measurement setting shared by all channels: a composite that switches between the step and the pulse
  /// measurement, and reads each step's samples of the scope datum through the assigned channels' decoders.
  /// </summary>
  public class SmuCommonSetting : InstrumentalSetting, ISmuCommonSetting, ISmuMeasurementTiming
  {
    private readonly SmuStepCommonSetting step;
    private readonly SmuPulseCommonSetting pulse;
    private ISmuMeasurementCommonSetting measurement;
    private DataFmtIEEE754Reader reader;
    private ChannelDataDecoder[] decoders = new ChannelDataDecoder[0];
    private List<ChannelDataGenerator> generators = new List<ChannelDataGenerator>();
    private Sample<IDescriptor, IDescriptor> datum;
    private string signature = string.Empty;

    public SmuCommonSetting(ISetupContext context)
      : base(context)
    {
      this.step = new SmuStepCommonSetting(context);
      this.pulse = new SmuPulseCommonSetting(context);
      // Step measurement is the default, as staircase output is for the primary sweep.
      this.measurement = this.step;
      this.reader = CreateReader();
    }

    /// <summary>
    /// Set by the host before or after the tracer is built, so it is read only when used.
    /// </summary>
    public static ITracerTestOptions Options { get; set; }

    public SmuPulseCommonSetting Pulse { get { return pulse; } }

    /// <summary>
    /// The step or pulse measurement in use.
    /// </summary>
    public ISmuMeasurementCommonSetting Measurement { get { return measurement; } }

    /// <summary>
    /// Switched by the channel configuration as the primary channel's mode becomes pulsed or not.
    /// </summary>
    public bool Pulsed
    {
      get { return object.ReferenceEquals(measurement, pulse); }
      set { measurement = value ? pulse : step; }
    }

    /// <summary>
    /// Set on both measurements, so a switch keeps the hold time in force.
    /// </summary>
    public IQualifiedDouble HoldTime
    {
      get { return measurement.HoldTime; }
      set { step.HoldTime = pulse.HoldTime = value; }
    }

    public DataFmtIEEE754Reader Reader { get { return reader; } }

    /// <summary>
    /// Gathers from the assigned channels the decoders and generators of the datum's X and Y data; the reader
    /// is rebuilt, and true returned, only when they decode or generate other data than before. The generators
    /// are always taken anew, as they carry the sweep pass about to be triggered.
    /// </summary>
    public bool PresetDataReaders(Sample<IDescriptor, IDescriptor> datum, List<ISmuChannelUnitSetting> channels, ArithmeticOperationSetting arithmetics)
    {
      StringCollection names = new StringCollection { datum.X.Name, datum.Y.Name };
      List<KeyValuePair<Channel, ChannelDataDecoder[]>> entries = new List<KeyValuePair<Channel, ChannelDataDecoder[]>>();
      List<ChannelDataGenerator> generators = new List<ChannelDataGenerator>();
      foreach (ISmuChannelUnitSetting x in channels) x.Collect(names, entries, generators);

      ChannelDataDecoder[] decoders = entries.SelectMany(x => x.Value).ToArray();
      string signature = string.Join(";", decoders.Select(x => x.Channel + x.Quantity + x.Datum.Name)
        .Concat(generators.Select(x => x.GetType().Name + x.Datum.Name)));
      bool changed = signature != this.signature;

      this.datum = datum;
      this.generators = generators;
      if (changed)
      {
        this.signature = signature;
        this.decoders = decoders;
        this.reader = CreateReader();
      }

      measurement.PresetAdcSetting();
      measurement.PresetMonitorChannels(entries.Select(x => x.Key).ToArray());
      return changed;
    }

    /// <summary>
    /// Reads the triggered step's data and makes count samples of the datum, each passed through the finder;
    /// false when the read was aborted. A series neither measured nor generated reads as NaN.
    /// </summary>
    public bool Read(int count, out List<ExtendedSample<IQualifiedDouble>> samples, IExtendedSampleFinder<IQualifiedDouble> finder, TraceTrackKey key)
    {
      samples = null;
      // The step lasts about count intervals; the timeout leaves 10 s over that.
      double[][] values = reader.Read(10000 + (int)(count * measurement.Interval * 1000));
      if (values == null) return false;

      double[] x = Series(datum.X, values, count), y = Series(datum.Y, values, count);
      samples = new List<ExtendedSample<IQualifiedDouble>>(count);
      for (int i = 0; i < count; i++)
      {
        samples.Add(finder.Find(new ExtendedSample<IQualifiedDouble>(new FullScaleQualifiedDouble(x[i]), new FullScaleQualifiedDouble(y[i]))));
      }
      return true;
    }

    /// <summary>
    /// Points the measurement's commands at the channel the next SetUp or write addresses.
    /// </summary>
    public void SetChNumInfo(Channel channel)
    {
      measurement.SetChNumInfo(channel);
    }

    public bool TestStillness()
    {
      return measurement.TestStillness();
    }

    /// <summary>
    /// The composite keeps no value of its own: the measurement in use follows the primary channel's mode,
    /// which the channel configuration restores. So its section is written empty and nothing is read from it.
    /// </summary>
    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.CommonEntry> xfer)
    {
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.CommonEntry> xfer)
    {
      ISetWriter writer = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref writer);
    }

    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.StepCommonEntry> xfer)
    {
      step.Read(xfer);
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.StepCommonEntry> xfer)
    {
      step.Write(xfer);
    }

    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PulseCommonEntry> xfer)
    {
      pulse.Read(xfer);
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PulseCommonEntry> xfer)
    {
      pulse.Write(xfer);
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
      measurement.Collect(commands);
    }

    private DataFmtIEEE754Reader CreateReader()
    {
      IControlUnitIO[] units = Context.Cuios.ToArray();
      return new DataFmtIEEE754Reader(units, units, decoders);
    }

    private double[] Series(IDescriptor name, double[][] values, int count)
    {
      int index = Array.FindIndex(decoders, x => x.Datum.Name == name.Name);
      if (index >= 0) return values[index];
      ChannelDataGenerator generator = generators.Find(x => x.Datum.Name == name.Name);
      return generator != null ? generator.Generate(count) : Enumerable.Repeat(double.NaN, count).ToArray();
    }
  }
}
