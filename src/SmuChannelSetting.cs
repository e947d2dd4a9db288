using System.Collections.Generic;
using System.Collections.Specialized;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// One SMU channel: its unit, output mode and data names around a function (the sweep or bias setting) and
  /// a pulse setting, which the derived class rebuilds on a mode switch and so hands out through the Get hooks.
  /// The virtual unit nullifies the channel. The constructor calls nothing overridable.
  /// </summary>
  public abstract class SmuChannelSetting<TFunction> : InstrumentalSetting, ISmuChannelSetting<TFunction>, ISmuChannelUnitSetting, ISmuDataName
  {
    private SmuDescriptor unit;
    private SmuOutputMode mode;

    protected SmuChannelSetting(ISetupContext context, SmuDescriptor unit, SmuOutputMode mode)
      : base(context)
    {
      this.unit = unit;
      this.mode = mode;
    }

    public bool IsNull { get { return Nullified; } }

    public SmuDescriptor Unit { get { return unit; } }

    public SmuOutputMode OutputMode { get { return mode; } }

    public int OutputOrder { get { return PredicateOutputOrder(); } }

    public SmuOutputFunction OutputFunction { get { return PredicateOutputFunction(); } }

    public ISmuDirectSamplingOperator DirectSampling { get { return GetDirectSampling(); } }

    /// <summary>
    /// The names of the channel's voltage and current data, given by the channel configuration.
    /// </summary>
    public string VName { get; set; }

    public string IName { get; set; }

    TFunction ISmuChannelSetting<TFunction>.Function { get { lock (sync) return GetFunction(); } }

    ISmuPulseChannelSetting ISmuChannelSetting<TFunction>.Pulse { get { lock (sync) return GetPulse(); } }

    ISmuDirectSampling ISmuChannelSetting<TFunction>.DirectSampling { get { lock (sync) return GetDirectSampling(); } }

    protected bool Nullified { get { return unit.IsVirtual; } }

    public ISmuChannelUnitSetting Assign(SmuDescriptor unit)
    {
      this.unit = unit;
      ConformToUnit(unit);
      return this;
    }

    /// <summary>
    /// Binds the channel anew to the context's unit of its descriptor.
    /// </summary>
    public ISmuChannelUnitSetting SyncUnitAssignment()
    {
      return Assign(unit);
    }

    public ISmuChannelUnitSetting AssignOutputOrder(int value)
    {
      ConformToOutputOrder(value);
      return this;
    }

    public ISmuChannelUnitSetting Assign(SmuOutputMode outputMode)
    {
      this.mode = outputMode;
      ConformToOutputMode(outputMode);
      return this;
    }

    /// <summary>
    /// Adds the decoders and generators of the channel's data that the names ask for.
    /// </summary>
    public void Collect(StringCollection data, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators)
    {
      bool v = VName != null && data.Contains(VName), i = IName != null && data.Contains(IName);
      if (v && i) CollectVI(new DatumDescriptor(VName), new DatumDescriptor(IName), decoderEntries, generators);
      else if (v) CollectV(new DatumDescriptor(VName), decoderEntries, generators);
      else if (i) CollectI(new DatumDescriptor(IName), decoderEntries, generators);
    }

    /// <summary>
    /// Widens each axis whose datum is this channel's voltage or current to what the channel can reach, and
    /// sets that axis's unit; true when an axis was claimed.
    /// </summary>
    public bool Predicate(Sample<string, string> data, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
    {
      return PredicateAxes(data, ref range, ref unit, PredicateAxis);
    }

    protected Smu SecureSmu(SmuDescriptor unit)
    {
      return SecureSmu(Context, unit);
    }

    /// <summary>
    /// True for the pulsed functions, those with a pulse base.
    /// </summary>
    protected static bool IsPulsed(object function)
    {
      return function is ISmuPulseBaseSetting;
    }

    protected abstract ISmuOperationRangePredicate OperationRange { get; }

    protected abstract int PredicateOutputOrder();

    protected abstract SmuOutputFunction PredicateOutputFunction();

    protected abstract TFunction GetFunction();

    protected abstract ISmuPulseChannelSetting GetPulse();

    protected abstract ISmuDirectSamplingOperator GetDirectSampling();

    protected abstract void ConformToUnit(SmuDescriptor unit);

    protected abstract void ConformToOutputOrder(int value);

    protected abstract void ConformToOutputMode(SmuOutputMode mode);

    protected abstract void CollectVI(DatumDescriptor vDatum, DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators);

    protected abstract void CollectV(DatumDescriptor vDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators);

    protected abstract void CollectI(DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators);

    private bool PredicateAxis(string name, ref double minimum, ref double maximum, ref PhysicalUnit unit)
    {
      if (name == null) return false;
      if (name == VName) OperationRange.PredicateVRange(ref minimum, ref maximum);
      else if (name == IName) OperationRange.PredicateIRange(ref minimum, ref maximum);
      else return false;
      unit = name == VName ? PhysicalUnit.Volt : PhysicalUnit.Ampere;
      return true;
    }
  }
}
