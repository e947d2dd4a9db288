/*
 * Tests the SMU settings that a tracer builds from one shared common setting: the primary and
 * secondary sweep shapes, the command updates for one-point sweeps, secondary hold times, the bias
 * list's bookkeeping in the pulse-timing check, the fitting of measurement and pulse times, and
 * aborted reads. The constructor builds a common setting and a primary sweep on SMU1 that uses the
 * common setting's pulse object, so the tests that add a bias list or a pulse channel work on that
 * same pulse timing. Each test reads results through the setting objects or the commands that the
 * instrument context received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Xunit;
using static TracerTest.Tests.Instrument;

namespace TracerTest.Tests
{
  public class CommonSettingTests
  {
    /// <summary>
    /// Four frames give eight SMUs, two per frame. xUnit builds a new instance for each test, and
    /// the Instrument constructor clears the pulse-timing check table each time.
    /// </summary>
    private readonly Instrument instrument = new Instrument(4);
    private readonly SmuCommonSetting common;
    private readonly SmuPrimarySweepSetting primary;

    public CommonSettingTests()
    {
      common = new SmuCommonSetting(instrument.Context);
      // The primary sweep takes common.Pulse rather than a pulse setting of its own, so pulse
      // changes made through either object are seen by both.
      primary = new SmuPrimarySweepSetting(instrument.Context, common.Pulse, Instrument.Unit(1));
    }

    private int[] Shape()
    {
      // Gives the points in one interlaced pass and the samples that pass returns; a double sweep
      // has twice as many samples as points.
      return new[] { primary.InterlacedStepCount, primary.TotalSampleCount };
    }

    [Fact]
    public void PrimarySweepShapeGivesTheStepsAndSamplesOfEachPass()
    {
      ISmuPrimarySweepCommonSetting shape = primary.Common;
      shape.Mode = new Descriptor("LOG-DBL");
      shape.StepCount = Q(11);
      shape.InterlacingCount = Q(2);
      // A log double sweep of 11 points with interlacing 2: the first pass has 11 points, and it
      // returns 22 samples because the sweep goes out and back.
      Assert.Equal(new[] { 11, 22 }, Shape());
      primary.Interlacing.IndexNext();
      // The second interlaced pass has one point fewer, 10, and so 20 samples.
      Assert.Equal(new[] { 10, 20 }, Shape());
      shape.Mode = new Descriptor("LIN-SGL");
      // As a single sweep, the same pass gives one sample per point.
      Assert.Equal(new[] { 10, 10 }, Shape());

      primary.Pulsed = true;
      // Pulsing the primary replaces its common setting with a pulse-sweep one, which keeps its
      // own values. The mode is linear single and the step count is 21, not the log double mode
      // and 11 points set above.
      Assert.IsType<SmuPrimaryPulseSweepCommonSetting>(primary.Common);
      Assert.Same(SweepMode.LinearSingle, primary.Mode);
      Assert.Equal(21, primary.StepCount);
    }

    [Theory]
    [InlineData(SmuOutputMode.VPulse)]
    [InlineData(SmuOutputMode.Voltage)]
    public void OnePointSweepIsStillOnceSentAndKeepsItsOnePointOnLaterPasses(SmuOutputMode mode)
    {
      primary.Pulsed = mode == SmuOutputMode.VPulse;
      primary.Channel.Assign(mode);
      // The output mode and channel number are set directly on the fields that SetUp reads.
      primary.outputMode = mode;
      primary.chNumInfo = instrument.Smu(1).Channel;
      // A one-point sweep, interlaced twice, so a second pass would have no point of its own.
      primary.Common.StepCount = 1;
      ((ISmuPrimarySweepCommonSetting)primary.Common).InterlacingCount = Q(2);
      primary.SetUp();
      // The setting reports itself still after setup, and the point count it sent to frame 0, slot
      // 1 is 1.
      Assert.True(primary.TestStillness());
      Assert.Equal("1", instrument.Mainframe.Frames[0].Setting(1, ":SOUR:VOLT:POIN"));

      primary.Interlacing.IndexNext();
      List<ICommandCache> updates = new List<ICommandCache>();
      // On the second pass, the collected updates still hold one point and one trigger, so
      // interlacing does not split or empty the single point.
      primary.CollectUpdates(updates);
      Assert.Contains(":SOUR1:VOLT:POIN 1", updates.Select(x => x.Cache().Text));
      Assert.Contains(":TRIG1:TRAN:COUN 1", updates.Select(x => x.Cache().Text));
    }

    [Fact]
    public void SecondarySweepWalksItsStepsAndSetsTheHoldTimeOfEach()
    {
      // The secondary sweep on SMU2 gets the primary and the common setting, because it writes the
      // step hold time into the shared common setting.
      SmuSecondarySweepSetting secondary = new SmuSecondarySweepSetting(instrument.Context, common.Pulse, primary, common, Instrument.Unit(2));
      secondary.Common.StepCount = 3;
      ((ISmuPrimarySweepCommonSetting)primary.Common).HoldTime = Q(0.1);
      ((ISmuSecondarySweepCommonSetting)secondary.Common).HoldTime = Q(0.5);
      // Each entry is the step index that StepNext gives plus the hold time it leaves in the
      // common setting. With 3 steps the indices run 1, 2, then wrap to 0, then 1. Step 0 uses the
      // secondary's hold time of 0.5 s, and the other steps use the primary's 0.1 s, which gives
      // 1.1, 2.1, 0.5, 1.1. Rounding to 9 digits removes float noise before the comparison.
      double[] steps = Enumerable.Range(0, 4).Select(x => secondary.StepNext() + Math.Round(common.HoldTime.Value, 9)).ToArray();
      Assert.Equal(new[] { 1.1, 2.1, 0.5, 1.1 }, steps);
      common.Pulsed = true;
      // A pulsed common setting gives the measurement the primary's hold time.
      Assert.Equal(0.1, common.Measurement.HoldTime.Value, 9);
    }

    [Fact]
    public void BiasListKeepsThePulseTimingCheckInItsOrderAndRefusesAUnitTwice()
    {
      SmuBiasSetting bias = new SmuBiasSetting(instrument.Context, common.Pulse);
      PulseTimingCheckParams check = PulseTimingCheckParams.Inst();
      // The bias entries fill positions 2 and 3 of the check table in list order, so these flags
      // show whether each entry is a current pulse.
      Func<bool[]> currents = () => new[] { check.GetIsCurrent(2), check.GetIsCurrent(3) };
      bias.Add(Instrument.Unit(7), SmuOutputMode.VoltagePulsing);
      // SMU8, which pulses current, is put ahead of SMU7, so the flags read true, false.
      bias.Insert(0, Instrument.Unit(8), SmuOutputMode.CurrentPulsing);
      // A unit that is already in the list is refused by Add and by Insert alike, whatever the
      // output mode, and the list and its flags stay as they were.
      Assert.Throws<ArgumentException>(() => bias.Add(Instrument.Unit(7), SmuOutputMode.VoltageStepping));
      Assert.Throws<ArgumentException>(() => bias.Insert(2, Instrument.Unit(8), SmuOutputMode.VoltageStepping));
      Assert.Equal(new[] { true, false }, currents());
      bias.Swap(0, 1);
      Assert.Equal(new[] { false, true }, currents());
      // After the swap SMU7 is first, and RemoveAt returns its entry. SMU8 moves up to position 2,
      // whose flag now reads true.
      Assert.Equal("SMU7", bias.RemoveAt(0).Unit.Name);
      Assert.True(check.GetIsCurrent(2));
      bias.Clear();
      // Clear also clears the entries' flags from the check table.
      Assert.False(check.GetIsCurrent(2));
    }

    [Fact]
    public void MeasurementTimesAreFittedToEachOtherAndToTheChannelPulses()
    {
      ISmuStepCommonSetting step = (ISmuStepCommonSetting)common.Measurement;
      step.ApertureTime = Q(400);
      // The aperture counts line-cycle units, 400 to a cycle: at 50 Hz one unit is 50 µs, so 400
      // units give a step time of 20 ms.
      Assert.Equal(0.02, step.StepTime.Value, 9);
      step.StepTime = Q(0.01);
      // Setting the step time refits the aperture to it: 10 ms divided by 50 µs gives 200.
      Assert.Equal(200, step.ApertureTime.Value);
      step.ApertureTime = Q(400);
      step.StepTime = Q(0.010025);  // not a whole number of 50 µs units: the aperture is rounded down into it
      Assert.Equal(200, step.ApertureTime.Value);
      // On a 60 Hz supply the same aperture is shorter.
      instrument.Mainframe.LineFrequency = 60;
      // A new common setting is built on the context after the line frequency changed.
      step = (ISmuStepCommonSetting)new SmuCommonSetting(instrument.Context).Measurement;
      step.ApertureTime = Q(400);
      // 400 units are one 60 Hz cycle: 1/60 s, about 16.667 ms.
      Assert.Equal(0.016667, step.StepTime.Value, 9);

      ISmuPulseCommonSetting pulse = common.Pulse;
      SmuPulseChannelSetting channel = new SmuPulseChannelSetting(instrument.Context, instrument.Smu(1), new NullSmuPulseOutputSetting(), common.Pulse);
      // The pulse setting is told its channels by a function that returns this one channel whether
      // or not it is enabled.
      common.Pulse.Associate(enabled => new List<ISmuPulseChannelTiming> { channel });
      ((ISmuPulseChannelSetting)channel).Duration = Q(0.02);
      // The pulse period follows the channel's 20 ms pulse duration.
      Assert.Equal(0.02, pulse.PulsePeriod.Value, 9);
      pulse.ApertureTime = Q(1000);
      // An aperture longer than the pulse is cut to the duration: 20 ms divided by 50 µs gives
      // 400.
      Assert.Equal(400, pulse.ApertureTime.Value);
      pulse.ApertureTime = Q(100);
      // A 100-unit aperture lasts 5 ms, and the delay puts it at the end of the 20 ms pulse: 20 −
      // 5 = 15 ms.
      Assert.Equal(0.015, pulse.ActualApertureDelay.Value, 9);
      pulse.ApertureDelay = Q(0.018);
      // A requested delay that would run the aperture past the pulse end is held at 15 ms.
      Assert.Equal(0.015, pulse.ApertureDelay.Value, 9);
      ((ISmuPulseChannelSetting)channel).Duration = Q(0.010025);
      pulse.ApertureTime = Q(1000);
      // 10.025 ms holds 200.5 units, so the largest aperture that fits is 200.
      Assert.Equal(200, pulse.ApertureTime.Value);
    }

    [Fact]
    public void AnAbortedReadGivesNoSamples()
    {
      primary.Channel.VName = "V1";
      // The data readers are preset for a V1-against-V1 datum on the primary's channel, so Read
      // has a reader to use.
      common.PresetDataReaders(new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("V1")), new List<ISmuChannelUnitSetting> { primary.Channel }, null);
      common.Reader.IsAborted = () => true;
      // A reader that reports an abort makes Read return false.
      Assert.False(common.Read(5, out _, null, new TraceTrackKey()));
    }
  }
}
