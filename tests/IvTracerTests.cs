/*
 * Tests whole runs of the IV tracer on two frames and four SMUs, using the three-channel setup
 * that Tracer builds and the Run helper, which collects traces until the empty one. Runs are
 * checked on their step indices, swept X values and load currents, and on the commands each frame
 * received. Other tests check the bipolar sign of each pass, sweep orders, offline simulation,
 * abort and the stop range, a save and reload, the pulse period rules for high power and clipped
 * bases, the scope range and units, trace tracking, and a common-setting change during a run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;
using static TracerTest.Tests.Instrument;

namespace TracerTest.Tests
{
  public class IvTracerTests
  {
    /// <summary>
    /// The default of two frames gives SMU1 and SMU2 on frame 0 and SMU3 and SMU4 on frame 1.
    /// </summary>
    private readonly Instrument instrument = new Instrument();

    // As the example host sets it up: SMU1 sweeps V 0 → 1 V in 11 points, SMU2 steps I 0 → 1 mA in 3 steps, SMU3
    // (on the second frame) holds 0.5 V; the scope shows SMU1's I against its V.
    private IIvTracer<double, double> Tracer(bool offline = false, string mode = "LIN-SGL")
    {
      // Offline, each frame's I/O is built over null, and the test of offline runs shows such a
      // tracer still gives simulated traces.
      IIvTracer<double, double> tracer = new IvTracer(offline ? new SetupContext(instrument.Mainframe.Frames.Select(x => new ControlUnitIO(null)), instrument.Context.Smus) : instrument.Context);
      tracer.ChannelConfiguration.Insert(0, Instrument.Unit(1), "V1", "I1", SmuOutputMode.Voltage, SmuOutputFunction.Staircase);
      tracer.ChannelConfiguration.Insert(1, Instrument.Unit(2), "V2", "I2", SmuOutputMode.Current, SmuOutputFunction.Sweep);
      tracer.ChannelConfiguration.Insert(2, Instrument.Unit(3), "V3", "I3", SmuOutputMode.Voltage, SmuOutputFunction.Vforce);
      tracer.PrimarySweep.Channel.Function.Compliance = Q(0.01);
      tracer.PrimarySweep.Channel.Function.Stop = Q(1);
      tracer.PrimarySweep.Common.Mode = new Descriptor(mode);
      tracer.PrimarySweep.Common.StepCount = Q(11);
      tracer.SecondarySweep.Channel.Function.Stop = Q(1e-3);
      tracer.SecondarySweep.Common.StepCount = Q(3);
      tracer.Bias[0].Function.Source = Q(0.5);
      tracer.ScopeSetting.Datum = new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("I1"));
      return tracer;
    }

    private static double PulsePeriod(IIvTracer<double, double> tracer)
    {
      // The pulse period is read through the common setting's pulse object, whatever channel set
      // it.
      return ((ISmuPulseCommonSetting)((SmuCommonSetting)tracer.Common).Pulse).PulsePeriod.Value;
    }

    private static double[] X(ITrace<double, double> trace)
    {
      // Rounding to 9 digits lets computed sweep points compare equal with the values Line builds.
      return trace.Samples.Select(x => Math.Round(x.X, 9)).ToArray();
    }

    private static double[] Line(int count, Func<int, double> x)
    {
      return Enumerable.Range(0, count).Select(k => Math.Round(x(k), 9)).ToArray();
    }

    [Fact]
    public void RunOverTwoFramesGivesOneTraceOfTheLoadCurrentsPerSecondaryStepThenTheEmptyTrace()
    {
      List<ITrace<double, double>> traces = Run(Tracer());
      // Three secondary steps give three traces, and the empty trace that ends the run is not
      // counted.
      Assert.Equal(new[] { 0, 1, 2 }, traces.Select(x => x.StepIndex));
      foreach (ITrace<double, double> trace in traces)
      {
        Assert.Equal(Line(11, k => k / 10d), X(trace));
        // Each current is the swept voltage over the load resistance, to 12 digits.
        Assert.All(trace.Samples, x => Assert.Equal(x.X / instrument.Mainframe.LoadResistance, x.Y, 12));
      }
      Assert.Equal("0.5", instrument.Setting(3, ":SOUR:VOLT:IMM"));
      // Frame 0's slot 0 got the DIO function for its first external digital line.
      Assert.Equal("DIO", instrument.Mainframe.Frames[0].Setting(0, ":SOUR:DIG:EXT1:FUNC"));
    }

    [Theory]
    [InlineData(SmuOutputMode.Voltage, "VOLT", 2, 0.01)]
    [InlineData(SmuOutputMode.Current, "CURR", 2e-3, 10)]
    [InlineData(SmuOutputMode.VPulse, "VOLT", 2, 0.01)]
    [InlineData(SmuOutputMode.IPulse, "CURR", 2e-3, 10)]
    public void BipolarSweepProgramsEachPassWithTheSignItTraces(SmuOutputMode mode, string node, double stop, double compliance)
    {
      IIvTracer<double, double> tracer = Tracer();
      tracer.ChannelConfiguration[0].OutputMode = mode;
      tracer.PrimarySweep.Channel.Function.Compliance = Q(compliance);
      tracer.PrimarySweep.Channel.Function.Stop = Q(stop);
      tracer.PrimarySweep.Common.StepCount = Q(5);
      tracer.PrimarySweep.Common.Polarity = new Descriptor("BIPOLAR");
      tracer.SecondarySweep.Common.StepCount = Q(2);
      List<ITrace<double, double>> traces = Run(tracer);
      // The sign of SMU1's stop as the instrument held it at each trigger.
      List<int> programmed = new List<int>();
      int sign = 0;
      // Each :INIT takes the sign of the last STOP value sent for SMU1 before it, in the order the
      // frame received its lines.
      foreach (string line in instrument.Mainframe.Frames[0].Lines)
      {
        if (line.StartsWith(":SOUR1:" + node + ":STOP ")) sign = Math.Sign(double.Parse(line.Split(' ')[1], CultureInfo.InvariantCulture));
        if (line.StartsWith(":INIT")) programmed.Add(sign);
      }
      // Two secondary steps times two passes, positive then negative, give 1, −1, 1, −1.
      Assert.Equal(new[] { 1, -1, 1, -1 }, programmed);
      // Each trace ends at the signed stop of its pass, so the traces come back in the order they
      // were triggered.
      Assert.Equal(programmed, traces.Select(x => Math.Sign(x.Samples.Last().X)));
      Assert.All(traces, x => Assert.All(x.Samples, s => Assert.Equal(s.X / instrument.Mainframe.LoadResistance, s.Y, 12)));
    }

    [Fact]
    public void DoubleLogAndInterlacedSweepsComeBackInSweepOrder()
    {
      // A linear double sweep returns 22 X values: out from 0 to 1 V, then back.
      Assert.All(Run(Tracer(mode: "LIN-DBL")), x => Assert.Equal(Line(11, k => k / 10d).Concat(Line(11, k => 1 - k / 10d)), X(x)));

      IIvTracer<double, double> log = Tracer(mode: "LOG-SGL");
      log.PrimarySweep.Channel.Function.Start = Q(0.01);
      // Starting at 0.01 V, 11 log points reach 1 V at five points a decade: 10^(k/5 − 2) gives
      // 0.01 at k = 0 and 1 at k = 10.
      Assert.All(Run(log), x => Assert.Equal(Line(11, k => Math.Pow(10, k / 5d - 2)), X(x)));

      IIvTracer<double, double> interlaced = Tracer();
      interlaced.PrimarySweep.Common.InterlacingCount = Q(2);
      List<ITrace<double, double>> traces = Run(interlaced);
      // With interlacing 2, every step is swept on the first pass, then again on the second.
      Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, traces.Select(x => x.StepIndex));
      // The second pass's traces hold both passes merged: 11 + 10 = 21 points, 0.05 V apart.
      Assert.All(traces.Skip(3), x => Assert.Equal(Line(21, k => k / 20d), X(x)));
    }

    [Fact]
    public void OfflineRunGivesSimulatedTracesOfEveryPoint()
    {
      Assert.Equal(new[] { 11, 11, 11 }, Run(Tracer(true)).Select(x => x.Samples.Length));
      // A double sweep doubles the simulated points: 2 × 11 = 22.
      Assert.Equal(new[] { 22, 22, 22 }, Run(Tracer(true, "LIN-DBL")).Select(x => x.Samples.Length));
    }

    [Fact]
    public void AbortOrAReachedStopRangeEndsTheRunAfterTheStepUnderWay()
    {
      IIvTracer<double, double> tracer = Tracer();
      // An abort called from the first trace's callback ends the run after step 0 and sends :ABOR
      // once.
      Assert.Equal(new[] { 0 }, Run(tracer, x => tracer.Abort()).Select(x => x.StepIndex));
      Assert.Single(instrument.Mainframe.Frames[0].Lines, ":ABOR");
      // Step 0's point at 0.5 V carries 0.5 mA through 1 kΩ, which is inside this box, so the run
      // stops after that step.
      tracer.StopCondition.StopRange = new Range<double, double>(new Sample<double, double>(0.45, 0), new Sample<double, double>(0.55, 1));
      Assert.Equal(new[] { 0 }, Run(tracer).Select(x => x.StepIndex));
    }

    private static ISmuStepCommonSetting StepCommon(IIvTracer<double, double> tracer)
    {
      return (ISmuStepCommonSetting)((SmuCommonSetting)tracer.Common).Measurement;
    }

    [Fact]
    public void SettingsSavedToTheFileLoadIntoANewTracerTheSame()
    {
      IIvTracer<double, double> saved = Tracer(mode: "LIN-DBL"), loaded = new IvTracer(instrument.Context);
      StepCommon(saved).ApertureTime = Q(2);
      XDocument file = Saved(saved.WriteSetting);
      loaded.ReadSetting(new XmlSetReader(file));
      // Writing the loaded tracer gives the same file, so each saved value is read back into its
      // setting.
      Assert.Equal(file.ToString(), Saved(loaded.WriteSetting).ToString());
      Assert.Equal(0.5, loaded.Bias[0].Function.Source.Value);
      Assert.Equal(2, StepCommon(loaded).ApertureTime.Value);
    }

    [Fact]
    public void LoadedPulseSweepReplacesAPulseSweepOfTheOtherSign()
    {
      IIvTracer<double, double> saved = Tracer(), loaded = Tracer();
      // The saved tracer pulses −5 → −20 V, and the tracer to be loaded already pulses 30 → 40 V,
      // the other sign.
      foreach ((IIvTracer<double, double> tracer, double start, double stop) in new[] { (saved, -5d, -20d), (loaded, 30d, 40d) })
      {
        tracer.ChannelConfiguration[0].OutputMode = SmuOutputMode.VPulse;
        tracer.PrimarySweep.Channel.Function.Compliance = Q(0.1);
        tracer.PrimarySweep.Channel.Function.Start = Q(start);
        tracer.PrimarySweep.Channel.Function.Stop = Q(stop);
      }
      loaded.ReadSetting(new XmlSetReader(Saved(saved.WriteSetting)));
      ISmuPrimarySweepChannelSetting primary = loaded.PrimarySweep.Channel.Function;
      // The loaded start and stop are the saved ones, not values limited by the previous positive
      // sweep.
      Assert.Equal(new[] { -5d, -20 }, new[] { primary.Start.Value, primary.Stop.Value });
    }

    [Fact]
    public void HighPowerPulseOnTheSecondFrameGetsTheLongerPulsePeriod()
    {
      IIvTracer<double, double> tracer = Tracer();
      tracer.ChannelConfiguration[2].Function = SmuOutputFunction.Staircase; // SMU3 takes the primary sweep
      tracer.ChannelConfiguration[2].OutputMode = SmuOutputMode.VPulse;
      tracer.PrimarySweep.Channel.Function.Compliance = Q(0.5);
      tracer.PrimarySweep.Channel.Function.Stop = Q(10);
      // SMU3 on frame 1 now pulses 10 V at a 0.5 A compliance, and the period becomes 40 ms
      // instead of 5 ms.
      Assert.Equal(0.04, PulsePeriod(tracer), 9);
    }

    [Fact]
    public void PulsedBiasMovedToAnotherUnitGetsTheLongerPulsePeriodAtHighPower()
    {
      IIvTracer<double, double> tracer = Tracer();
      tracer.ChannelConfiguration[2].OutputMode = SmuOutputMode.VPulse;
      // Moving the pulsed bias to SMU4 must carry the pulse-period rule to the new unit.
      tracer.ChannelConfiguration[2].Unit = Instrument.Unit(4);
      tracer.Bias[0].Function.Compliance = Q(0.5);
      tracer.Bias[0].Function.Source = Q(10);
      Assert.Equal(0.04, PulsePeriod(tracer), 9);
    }

    // A compliance that pulls the pulse base down onto the 2 W DC limit leaves no pulse above 2 W.
    [Theory]
    [InlineData(SmuOutputMode.VPulse, 20, 1e-3, 0.5)]  // the base falls from 20 V to 4 V
    [InlineData(SmuOutputMode.IPulse, 1, 1, 4)]        // the base falls from 1 A to 0.5 A
    public void ComplianceThatClipsThePulseBaseKeepsTheShortPulsePeriod(SmuOutputMode mode, double pulseBase, double compliance, double raised)
    {
      IIvTracer<double, double> tracer = Tracer();
      tracer.ChannelConfiguration[0].OutputMode = mode;
      ISmuPrimarySweepChannelSetting function = tracer.PrimarySweep.Channel.Function;
      // The low compliance comes first so that the high base can be set, and raising it afterwards
      // forces the base down.
      function.Compliance = Q(compliance);
      ((ISmuPulseBaseSetting)function).PulseBase = Q(pulseBase);
      function.Compliance = Q(raised);
      // The base clipped to 2 W (4 V × 0.5 A, or 0.5 A × 4 V) leaves the period at the short 5 ms.
      Assert.Equal(0.005, PulsePeriod(tracer), 9);
    }

    [Fact]
    public void ScopeRangeAndUnitFollowTheSweptDatum()
    {
      IIvTracer<double, double> tracer = Tracer();
      // X spans 0 to 2 V, the range covering the 1 V stop, and Y spans plus and minus the 10 mA
      // compliance.
      Assert.Equal(new[] { 0, -0.01, 2, 0.01 }, Corners(tracer.ScopeSetting.Range));
      Assert.Equal((PhysicalUnit.Volt, PhysicalUnit.Ampere), (tracer.ScopeSetting.Unit.X, tracer.ScopeSetting.Unit.Y));
      tracer.PrimarySweep.Channel.Function.Stop = Q(10);
      tracer.PrimarySweep.Channel.Function.Compliance = Q(0.1);
      // The first trace after the change carries the new range: 20 V covering the 10 V stop, and
      // ±0.1 A.
      Assert.Equal(new[] { 0, -0.1, 20, 0.1 }, Corners(tracer.Trace().Scoping));
      tracer.Abort();
      // Aborting and then running out the rest of the run ends it, so the next settings apply to a
      // fresh run.
      Run(tracer);
      tracer.PrimarySweep.Channel.Function.Compliance = Q(0.01);
      tracer.PrimarySweep.Channel.Function.Stop = Q(1);
      Assert.Equal(new[] { 0, -0.01, 2, 0.01 }, Corners(tracer.Trace().Scoping));
      Assert.Equal((PhysicalUnit.Volt, PhysicalUnit.Ampere), (tracer.ScopeSetting.Unit.X, tracer.ScopeSetting.Unit.Y));
      tracer.Abort();
      Run(tracer);
    }

    private static double[] Corners(Range<double, double> range)
    {
      return new[] { range.Minimum.X, range.Minimum.Y, range.Maximum.X, range.Maximum.Y };
    }

    [Fact]
    public void LastRunIsTrackedAndAnotherTrackCanBeSelected()
    {
      IIvTracer<double, double> tracer = Tracer(), other = Tracer();
      List<ITrace<double, double>> traces = Run(tracer);
      KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> tracked = tracer.Tracking.Tracker.Tracked;
      // The tracker holds the Y values of the run's traces in order, and its key is the recorder's
      // last track.
      Assert.Equal(traces.Select(x => x.Samples.Select(s => s.Y)), tracked.Value.Select(x => x.Select(s => s.Y.Value)));
      Assert.Same(tracked.Key, tracer.Tracking.Recorder.LastTrack.Key);

      tracer.SwitchTracking(other.Tracking);
      // Switching to the other tracer's tracking, which has not run, leaves nothing tracked.
      Assert.Same(TraceTrackKey.Empty, tracer.Tracking.Tracker.Tracked.Key);
      // TrackOn brings the earlier track back into both the tracker and the recorder.
      tracer.TrackOn(tracked);
      Assert.Same(tracked.Key, tracer.Tracking.Tracker.Tracked.Key);
      Assert.Same(tracked.Key, tracer.Tracking.Recorder.LastTrack.Key);
    }

    [Fact]
    public void CommonSettingChangedDuringARunEmptiesTheOldStepTracesAndSweepsAllStepsAgain()
    {
      IIvTracer<double, double> tracer = Tracer();
      tracer.Trace();
      // The change comes after step 0 has been traced.
      StepCommon(tracer).ApertureTime = Q(2);
      Assert.Equal(1, tracer.Trace().StepIndex);
      Assert.Equal(2, tracer.Trace().StepIndex);
      // In the last track, steps 0 and 1 have been emptied and only step 2 holds its 11 points.
      Assert.Equal(new[] { 0, 0, 11 }, tracer.Tracking.Recorder.LastTrack.Value.Select(x => x.Length));
      // Running on sweeps steps 0 and 1 again and then ends.
      Assert.Equal(new[] { 0, 1 }, Run(tracer).Select(x => x.StepIndex));
    }
  }
}
