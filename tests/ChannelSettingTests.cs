using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using TracerTest.Stubs;
using Xunit;
using static TracerTest.Tests.Instrument;

namespace TracerTest.Tests
{
  /// <summary>
  /// The channel settings over the stand-in, joined as the composite settings join them: SMU1, SMU2 in frame 0,
  /// SMU3, SMU4 in frame 1 … SMU7, SMU8 in frame 3 (slots 1 and 2).
  /// </summary>
  public class ChannelSettingTests
  {
    /// <summary>
    /// With four frames, units 1 to 8 map two per frame: Unit(2) lands on frame 0 slot 2, and
    /// Unit(3) on frame 1 slot 1.
    /// </summary>
    private readonly Instrument instrument = new Instrument(4);

    private Frame Frame(int index)
    {
      return instrument.Mainframe.Frames[index];
    }

    private double Value(int frame, int slot, string header)
    {
      // A header that was never sent makes Setting return null, and double.Parse then throws, so
      // the test fails instead of reading a default.
      return double.Parse(Frame(frame).Setting(slot, header), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reading Function through ISmuChannelSetting&lt;T&gt; infers T from the channel's declared
    /// interface, which spares a cast at each call.
    /// </summary>
    private static T Function<T>(ISmuChannelSetting<T> channel)
    {
      return channel.Function;
    }

    private SmuPrimarySweepSetting Primary(int unit, SmuOutputMode mode)
    {
      // The sweep is built already on the unit with no pulse setting. Pulsed is true only for
      // VPulse and IPulse, as the channel list sets it when its primary turns to a pulse mode.
      SmuPrimarySweepSetting sweep = new SmuPrimarySweepSetting(instrument.Context, null, Instrument.Unit(unit));
      sweep.Pulsed = mode == SmuOutputMode.VPulse || mode == SmuOutputMode.IPulse;
      sweep.Channel.Assign(mode);
      return sweep;
    }

    /// <summary>
    /// As the tracer sets up the primary sweep: its common setting takes the channel's mode and channel first.
    /// </summary>
    private static void SetUp(SmuPrimarySweepSetting sweep)
    {
      sweep.outputMode = sweep.Channel.OutputMode;
      sweep.chNumInfo = sweep.Channel.GetChNumInfo();
      sweep.SetUp();
    }

    /// <summary>
    /// Secondary channels share the common setting given here; its step index picks the level they
    /// set up, and the last argument is null.
    /// </summary>
    private SmuIvSecondarySweepChannelSetting Secondary(int unit, SmuOutputMode mode, SmuSecondarySweepCommonSetting common)
    {
      return new SmuIvSecondarySweepChannelSetting(instrument.Context, Instrument.Unit(unit), mode, common, null);
    }

    /// <summary>
    /// Each row gives the mode's forced and sensed quantity and the expected base (IMM) level. That
    /// level equals start for the DC modes and is 0 for the pulse modes, so a pulse rests at zero
    /// between points.
    /// </summary>
    [Theory]
    [InlineData(SmuOutputMode.Voltage, "VOLT", "CURR", 0.5, 1.5, 0.01, 0.5)]
    [InlineData(SmuOutputMode.Current, "CURR", "VOLT", 1e-4, 1e-3, 2, 1e-4)]
    [InlineData(SmuOutputMode.VPulse, "VOLT", "CURR", 0.5, 1.5, 0.01, 0)]
    [InlineData(SmuOutputMode.IPulse, "CURR", "VOLT", 1e-4, 1e-3, 2, 0)]
    public void PrimarySweepChannelProgramsItsSweep(SmuOutputMode mode, string force, string sense, double start, double stop, double compliance, double level)
    {
      SmuPrimarySweepSetting sweep = Primary(2, mode);
      ISmuPrimarySweepChannelSetting function = Function(sweep.Channel);
      function.Compliance = Q(compliance);
      function.Start = Q(start);
      function.Stop = Q(stop);
      SetUp(sweep);
      // The headers are read from frame 0 slot 2 because the sweep sits on unit 2.
      Assert.Equal(new[] { start, stop, compliance, level },
        new[] { ":SOUR:" + force + ":STAR", ":SOUR:" + force + ":STOP", ":SENS:" + sense + ":PROT", ":SOUR:" + force + ":IMM" }.Select(x => Value(0, 2, x)));
      // The point count sent must equal the sweep's own StepCount.
      Assert.Equal(sweep.StepCount, Value(0, 2, ":SOUR:" + force + ":POIN"));
    }

    [Theory]
    [InlineData(SmuOutputMode.VoltageStepping, "VOLT", "CURR", 1.5, 0.01)]
    [InlineData(SmuOutputMode.CurrentStepping, "CURR", "VOLT", 1e-3, 2)]
    [InlineData(SmuOutputMode.VoltagePulsing, "VOLT", "CURR", 1.5, 0.01)]
    [InlineData(SmuOutputMode.CurrentPulsing, "CURR", "VOLT", 1e-3, 2)]
    public void BiasChannelSetsItsLevelAndCompliance(SmuOutputMode mode, string force, string sense, double source, double compliance)
    {
      SmuBiasSetting bias = new SmuBiasSetting(instrument.Context, null);
      ISmuBiasChannelSetting function = Function(bias.Add(Instrument.Unit(2), mode));
      function.Compliance = Q(compliance);
      function.Source = Q(source);
      bias.SetUp();
      Assert.Equal(new[] { source, compliance }, new[] { ":SOUR:" + force + ":TRIG", ":SENS:" + sense + ":PROT" }.Select(x => Value(0, 2, x)));
      // Every line sent must address slot 2, for example :SOUR2:VOLT:TRIG, so none goes to slot 1
      // or to frame-level headers.
      Assert.All(Frame(0).Lines, x => Assert.Matches("^:[A-Z]+2:", x));
      Assert.True(bias.TestStillness());
    }

    [Theory]
    [InlineData(SmuOutputMode.Voltage, "VOLT", 2)]
    [InlineData(SmuOutputMode.Current, "CURR", 2e-3)]
    [InlineData(SmuOutputMode.VPulse, "VOLT", 2)]
    [InlineData(SmuOutputMode.IPulse, "CURR", 2e-3)]
    public void SecondaryChannelStepsItsLevelFromStartToStop(SmuOutputMode mode, string force, double stop)
    {
      // For example, three steps from 0 to stop give 0, stop/2 and stop: 0, 1 and 2 V when stop is
      // 2.
      SmuSecondarySweepCommonSetting common = new SmuSecondarySweepCommonSetting(instrument.Context) { StepCount = 3 };
      SmuIvSecondarySweepChannelSetting channel = Secondary(1, mode, common);
      Function(channel).Start = Q(0);
      Function(channel).Stop = Q(stop);
      List<double> levels = new List<double>();
      // The for increment runs StepNext after each SetUp, so the first set-up uses step 0 and the
      // third uses the last step.
      for (int i = 0; i < 3; i++, common.StepNext())
      {
        channel.SetUp();
        // The stepped level is stored under :TRIG of frame 0 slot 1, the slot of unit 1.
        levels.Add(Value(0, 1, ":SOUR:" + force + ":TRIG"));
      }
      Assert.Equal(new[] { 0, stop / 2, stop }, levels);
    }

    [Theory]
    [InlineData(SmuOutputMode.Voltage, "CURR")]
    [InlineData(SmuOutputMode.Current, "VOLT")]
    [InlineData(SmuOutputMode.VPulse, "CURR")]
    [InlineData(SmuOutputMode.IPulse, "VOLT")]
    [InlineData(SmuOutputMode.VoltageStepping, "CURR")]
    [InlineData(SmuOutputMode.CurrentStepping, "VOLT")]
    [InlineData(SmuOutputMode.VoltagePulsing, "CURR")]
    [InlineData(SmuOutputMode.CurrentPulsing, "VOLT")]
    public void NewChannelMeasuresOnARangeHoldingItsCompliance(SmuOutputMode mode, string sense)
    {
      SmuBiasSetting bias = new SmuBiasSetting(instrument.Context, null);
      // Modes up to IPulse in enum order are primary-sweep modes and set up a sweep on unit 1. The
      // stepping and pulsing modes are added to the bias instead, and bias.SetUp runs in both
      // cases.
      if (mode <= SmuOutputMode.IPulse) SetUp(Primary(1, mode));
      else bias.Add(Instrument.Unit(1), mode);
      bias.SetUp();
      // The upper sense range must be at least the compliance, so a reading up to the compliance
      // stays on range.
      Assert.InRange(Value(0, 1, ":SENS:" + sense + ":RANG:UPP"), Value(0, 1, ":SENS:" + sense + ":PROT"), double.MaxValue);
    }

    [Fact]
    public void PolarityLimitClipsStartAndStop()
    {
      SmuPrimarySweepSetting sweep = Primary(1, SmuOutputMode.Voltage);
      ISmuPrimarySweepChannelSetting function = Function(sweep.Channel);
      function.Start = Q(-1);
      function.Stop = Q(1);
      ((IPolarityFilter)function).LimitationByPolarity = LimitationByPolarity.Negative;
      // Under the negative limitation, stop 2 is clipped to 0, while start -1 already lies within
      // it and is sent unchanged.
      function.Stop = Q(2);
      SetUp(sweep);
      Assert.Equal(new[] { -1.0, 0 }, new[] { ":SOUR:VOLT:STAR", ":SOUR:VOLT:STOP" }.Select(x => Value(0, 1, x)));
    }

    [Fact]
    public void ComplianceChangeReclipsTheSource()
    {
      SmuBiasSetting bias = new SmuBiasSetting(instrument.Context, null);
      ISmuBiasChannelSetting function = Function(bias.Add(Instrument.Unit(1), SmuOutputMode.VoltageStepping));
      function.Compliance = Q(1e-3);
      function.Source = Q(100);
      // The source of 100 set under a 1 mA compliance is clipped again when compliance rises to
      // 0.1 A, so the level sent follows the latest compliance rather than 100.
      function.Compliance = Q(0.1);
      bias.SetUp();
      Assert.Equal(20, Value(0, 1, ":SOUR:VOLT:TRIG"));  // 2 W at 0.1 A
    }

    [Fact]
    public void UnitChangeRetargetsEveryCommand()
    {
      SmuPrimarySweepSetting sweep = Primary(1, SmuOutputMode.VPulse);
      SmuBiasSetting bias = new SmuBiasSetting(instrument.Context, null);
      SmuIvBiasChannelSetting channel = bias.Add(Instrument.Unit(2), SmuOutputMode.CurrentPulsing);
      SmuIvSecondarySweepChannelSetting secondary = Secondary(2, SmuOutputMode.IPulse, new SmuSecondarySweepCommonSetting(instrument.Context));
      // All three channels move to units 3 and 4, both in frame 1, before any set-up. Frame 0 must
      // therefore stay silent, and frame 1 gets lines for slots 1 and 2 only.
      sweep.Channel.Assign(Instrument.Unit(3));
      channel.Assign(Instrument.Unit(4));
      secondary.Assign(Instrument.Unit(4));
      SetUp(sweep);
      bias.SetUp();
      secondary.SetUp();
      Assert.Empty(Frame(0).Lines);
      Assert.All(Frame(1).Lines, x => Assert.Matches("^:[A-Z]+[12]:", x));
      // The VPulse sweep on slot 1 and the pulsing channels on slot 2 each leave PULS as their
      // stored shape.
      Assert.Equal(new[] { "PULS", "PULS" }, new[] { 1, 2 }.Select(x => Frame(1).Setting(x, ":SOUR:FUNC:SHAP")));
      // Moved once more after it was set up, the sweep's updates still set the new channel's sweep mode.
      sweep.Channel.Assign(Instrument.Unit(1));
      List<ICommandCache> updates = new List<ICommandCache>();
      // CollectUpdates gathers the sweep's pending commands, and their cached text must address
      // slot 1, the slot of unit 1.
      sweep.CollectUpdates(updates);
      Assert.Contains(":SOUR1:VOLT:MODE SWE", updates.Select(x => x.Cache().Text));
    }

    [Fact]
    public void UnassignedChannelSendsNothingAndStaysStill()
    {
      // Both channels are built without a unit: each reports still, and neither sends a line to
      // any of the four frames on set-up.
      SmuIvBiasChannelSetting bias = new SmuIvBiasChannelSetting(instrument.Context);
      SmuIvSecondarySweepChannelSetting secondary = new SmuIvSecondarySweepChannelSetting(instrument.Context, new SmuSecondarySweepCommonSetting(instrument.Context), null);
      Assert.True(bias.TestStillness() && secondary.TestStillness());
      bias.SetUp();
      secondary.SetUp();
      Assert.All(instrument.Mainframe.Frames, x => Assert.Empty(x.Lines));
    }
  }
}
