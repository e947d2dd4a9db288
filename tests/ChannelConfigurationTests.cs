/*
 * Checks how an edited channel list drives the sweep and bias settings wired into it. The
 * constructor builds one primary sweep, one secondary sweep and one bias setting on a shared
 * context and joins them through the configuration. It then inserts SMU1 as a voltage staircase,
 * SMU2 as a current sweep and SMU3 as a voltage force. Each test edits the list and asserts what
 * the settings then hold, covering refused inserts, XML save and read-back, and the outputs a
 * set-up switches on.
 */
using System;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

namespace TracerTest.Tests
{
  public class ChannelConfigurationTests
  {
    /// <summary>
    /// xUnit builds a fresh instance for each test, so every test starts from the same
    /// three-channel list on a new instrument.
    /// </summary>
    private readonly Instrument instrument = new Instrument();
    private readonly SmuPrimarySweepSetting primary;
    private readonly SmuSecondarySweepSetting secondary;
    private readonly SmuBiasSetting bias;
    private readonly SmuChannelConfiguration configuration;
    /// <summary>
    /// Both fields hold the same object: the interface is used for list edits, the class for Count,
    /// Applied, SetUp, Read and Write.
    /// </summary>
    private readonly ISmuChannelConfiguration channels;

    public ChannelConfigurationTests()
    {
      ISetupContext context = instrument.Context;
      SmuPulseCommonSetting pulse = new SmuPulseCommonSetting(context);
      primary = new SmuPrimarySweepSetting(context, pulse);
      secondary = new SmuSecondarySweepSetting(context, pulse, primary, new SmuStepCommonSetting(context));
      bias = new SmuBiasSetting(context, pulse);
      // The surrogate receives the primary, secondary and bias settings that the list must keep in
      // step; its first argument is null here.
      channels = configuration = new SmuChannelConfiguration(context, new SmuChannelConfigurationSurrogate(null, new SmuCommonSetting(context), primary, secondary, bias, new ArithmeticOperationSetting(context)));
      // Positions 0 to 2 follow insert order. The staircase channel feeds the primary sweep, the
      // sweep channel the secondary, and the force channel the bias.
      channels.Insert(0, Instrument.Unit(1), "V1", "I1", SmuOutputMode.Voltage, SmuOutputFunction.Staircase);
      channels.Insert(1, Instrument.Unit(2), "V2", "I2", SmuOutputMode.Current, SmuOutputFunction.Sweep);
      channels.Insert(2, Instrument.Unit(3), "V3", "I3", SmuOutputMode.Voltage, SmuOutputFunction.Vforce);
    }

    /// <summary>
    /// Lists the bias channels' unit names in bias order, so a reordering of the list shows up as
    /// reordered names.
    /// </summary>
    private object[] Bias()
    {
      return Enumerable.Range(0, bias.Count).Select(i => (object)bias[i].Unit.Name).ToArray();
    }

    [Fact]
    public void AssignedUnitsBecomeTheSweepAndBiasChannels()
    {
      Assert.Equal(new object[] { "SMU1", SmuOutputMode.Voltage, "V1" }, new object[] { primary.Channel.Unit.Name, primary.Channel.OutputMode, primary.Channel.VName });
      Assert.Equal(new object[] { "SMU2", SmuOutputMode.Current }, new object[] { secondary.Channel.Unit.Name, secondary.Channel.OutputMode });
      Assert.Equal(new object[] { "SMU3" }, Bias());
      // The Voltage force channel appears in bias as VoltageStepping, so the bias mode differs
      // from the mode given to Insert.
      Assert.Equal(SmuOutputMode.VoltageStepping, bias[0].OutputMode);
    }

    [Fact]
    public void PrimaryInVPulseModePulsesTheSweep()
    {
      // Turning the primary channel to VPulse sets the sweep's Pulsed flag, and removing that
      // channel clears it again.
      channels[0].OutputMode = SmuOutputMode.VPulse;
      Assert.True(primary.Pulsed);
      Assert.Equal(SmuOutputMode.VPulse, primary.Channel.OutputMode);
      channels.RemoveAt(0);
      Assert.False(primary.Pulsed);
    }

    [Fact]
    public void RenamedDataNameFollowsInTheScopeAndTheArithmetics()
    {
      IIvTracer<double, double> tracer = new IvTracer(instrument.Context);
      // A separate tracer with its own one-channel list lets the rename reach both the scope datum
      // and the arithmetic operands.
      tracer.ChannelConfiguration.Insert(0, Instrument.Unit(1), "V1", "I1", SmuOutputMode.Voltage, SmuOutputFunction.Staircase);
      tracer.ScopeSetting.Datum = new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("I1"));
      tracer.Arithmetics.Add(new ArithmeticBinomialOperation("P1", "V1", "*", "I1"));
      tracer.Arithmetics.Enable("P1", true);
      // Renaming I1 to IX must update both the scope's Y descriptor and P1's operands, giving V1,
      // IX.
      tracer.ChannelConfiguration[0].IName = "IX";
      Assert.Equal("IX", tracer.ScopeSetting.Datum.Y.Name);
      Assert.Equal(new[] { "V1", "IX" }, ((ArithmeticOperationSetting)tracer.Arithmetics).EnumerateOperands());
    }

    [Fact]
    public void BiasListFollowsMovesAndRemovals()
    {
      // For example, SMU4 is inserted at 3 and moved to 0, giving SMU4, SMU1, SMU2, SMU3. The bias
      // follows list order, so SMU4 comes before SMU3.
      channels.Insert(3, Instrument.Unit(4), "V4", "I4", SmuOutputMode.Current, SmuOutputFunction.Vforce);
      channels.Move(3, 0);
      Assert.Equal(new object[] { "SMU4", "SMU3" }, Bias());
      // RemoveAt(3) drops SMU3 and RemoveAt(1) drops SMU1, leaving SMU4 and SMU2. With the
      // staircase channel gone, the primary sweep is left with a null channel and no V name.
      channels.RemoveAt(3);
      channels.RemoveAt(1);
      Assert.Equal(new object[] { "SMU4" }, Bias());
      Assert.True(primary.Channel.IsNull);
      Assert.Null(primary.Channel.VName);
    }

    [Fact]
    public void TakingTheSweepFunctionExchangesTheFunctions()
    {
      // Giving SMU3 the staircase function turns SMU1 into Vforce, so the two swap roles: SMU3
      // becomes the primary and SMU1 the only bias.
      channels[2].Function = SmuOutputFunction.Staircase;
      Assert.Equal(SmuOutputFunction.Vforce, channels[0].Function);
      Assert.Equal(new object[] { "SMU3", "V3" }, new object[] { primary.Channel.Unit.Name, primary.Channel.VName });
      Assert.Equal(new object[] { "SMU1" }, Bias());
    }

    [Fact]
    public void UnitAssignedAlreadyOrNoUnitIsRefused()
    {
      // A unit already in the list and a virtual unit both throw ArgumentException. Afterwards
      // Count stays 3, and the refused unit change leaves SMU3 in its place and in the bias.
      Assert.Throws<ArgumentException>(() => channels.Insert(3, Instrument.Unit(1), "V", "I", SmuOutputMode.Voltage, SmuOutputFunction.Vforce));
      Assert.Throws<ArgumentException>(() => channels.Insert(3, SmuDescriptor.CreateVirtual(), "V", "I", SmuOutputMode.Voltage, SmuOutputFunction.Vforce));
      Assert.Equal(3, configuration.Count);
      Assert.Throws<ArgumentException>(() => channels[2].Unit = Instrument.Unit(2));
      Assert.Equal("SMU3", channels[2].Unit.Name);
      Assert.Equal(new object[] { "SMU3" }, Bias());
    }

    [Fact]
    public void SavedListReadsBackIntoTheSettings()
    {
      // The same entry is used for writing and reading, so the element names match.
      IvTracerSettingXferEntry.ChannelEntry entry = new IvTracerSettingXferEntry().Channel;
      channels[0].OutputMode = SmuOutputMode.IPulse;
      // The list is saved with SMU1 in IPulse, then SMU3 is removed and SMU1 is reset to Voltage,
      // so the asserts after Read show what the read restored.
      ISetReader file = new XmlSetReader(Instrument.Saved(x => configuration.Write(Xfer.Argue(x, entry))));
      channels.RemoveAt(2);
      channels[0].OutputMode = SmuOutputMode.Voltage;

      configuration.Read(Xfer.Argue(file, entry));
      Assert.Equal(new object[] { "SMU1", SmuOutputMode.IPulse, "SMU2", "V2" }, new object[] { primary.Channel.Unit.Name, primary.Channel.OutputMode, secondary.Channel.Unit.Name, secondary.Channel.VName });
      Assert.Equal(new object[] { "SMU3" }, Bias());
    }

    [Fact]
    public void SetUpSwitchesTheOutputsOnUntilTheListChanges()
    {
      // After SetUp, units 1 to 3 report :OUTP:STAT ON, while unit 4, which is not in the list,
      // has no such setting.
      configuration.SetUp();
      Assert.Equal(new[] { "ON", "ON", "ON", null }, new[] { 1, 2, 3, 4 }.Select(x => instrument.Setting(x, ":OUTP:STAT")));
      Assert.True(configuration.Applied);
      // A move marks the configuration as not applied, so it must be set up again.
      channels.Move(0, 1);
      Assert.False(configuration.Applied);
    }
  }
}
