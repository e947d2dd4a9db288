/*
 * Tests direct sampling on a one-frame tracer: the time grid, the sample count and the values of a
 * sampled pulse, the command state once sampling is off, a sampled product taken through the
 * arithmetic operations, and the saving and loading of the sampling traits image and the
 * operations. The constructor builds the pulsed primary that every test uses, and Run performs a
 * whole run and returns the primary channel's sample buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;
using static TracerTest.Tests.Instrument;

namespace TracerTest.Tests
{
  /// <summary>
  /// A tracer whose primary, SMU1, pulses 0, 1 and 2 V on a 0.5 V base, 1 ms wide from the start of each 5 ms
  /// period, into the stand-in's 1 kΩ. Sampling is switched on while the primary is still a staircase, as a host
  /// may: a run samples the last point's period from 110 µs to its end.
  /// </summary>
  public class DirectSamplingTests
  {
    private readonly Instrument instrument = new Instrument(1);
    private readonly IIvTracer<double, double> tracer;

    public DirectSamplingTests()
    {
      tracer = new IvTracer(instrument.Context);
      tracer.ChannelConfiguration.Insert(0, Instrument.Unit(1), "V1", "I1", SmuOutputMode.Voltage, SmuOutputFunction.Staircase);
      // Direct sampling is enabled before the output mode becomes VPulse, so the switch to pulsing
      // must keep sampling set up.
      tracer.EnableDirectSampling();
      tracer.ChannelConfiguration[0].OutputMode = SmuOutputMode.VPulse;
      tracer.PrimarySweep.Channel.Function.Compliance = Q(0.01);
      tracer.PrimarySweep.Channel.Function.Stop = Q(2);
      tracer.PrimarySweep.Channel.Pulse.PulseBase = Q(0.5);
      tracer.PrimarySweep.Common.StepCount = Q(3);
      tracer.ScopeSetting.Datum = new Sample<IDescriptor, IDescriptor>(new Descriptor("V1"), new Descriptor("I1"));
    }

    private ISmuDirectSamplerBuffer<double, double> Run()
    {
      Instrument.Run(tracer);
      // The buffer is read after the run has ended, so it holds the samples of the last point's
      // period.
      return tracer.PrimarySweep.Channel.DirectSampling.Buffer;
    }

    [Fact]
    public void SwitchedOnAPulsedChannelSamplesItsPulseAgainstTimeSwitchedOffNothing()
    {
      tracer.PrimarySweep.Channel.DirectSampling.Enabled = true;
      ISmuDirectSamplerBuffer<double, double> buffer = Run();
      IList<Sample<double, double>> voltage = buffer.Voltage;
      // The grid runs from 110 µs to the 5 ms period end in 2 µs steps: (5000 − 110) / 2 = 2445
      // intervals, so 2446 samples.
      Assert.Equal(2446, voltage.Count);
      Assert.Equal(110e-6, voltage[0].X, 12);
      Assert.Equal(2e-6, voltage[1].X - voltage[0].X, 12);
      // Samples within 1 µs of the 1 ms pulse edge are left out. Before the edge the last point's
      // 2 V pulse shows, and after it the 0.5 V base.
      Assert.All(voltage.Where(x => Math.Abs(x.X - 1e-3) > 1e-6), x => Assert.Equal(x.X < 1e-3 ? 2 : 0.5, x.Y));
      // Each current sample is its voltage over the 1 kΩ load, in the same order.
      Assert.Equal(voltage.Select(x => x.Y / 1000), buffer.Current.Select(x => x.Y));

      tracer.DisableDirectSampling();
      // The frame's lines are cleared so that the checks below see only the second run's commands.
      instrument.Mainframe.Frames[0].Lines.Clear();
      Run();
      Assert.Equal("OFF", instrument.Mainframe.Frames[0].Setting(1, ":SENS:SAMP:STAT"));
      Assert.DoesNotContain(instrument.Mainframe.Frames[0].Lines, x => x.StartsWith(":FETC:ARR:SAMP"));
    }

    [Fact]
    public void AProductOfSampledOperandsIsTakenOnTheTwoMicrosecondGrid()
    {
      tracer.Arithmetics.Add(new ArithmeticBinomialOperation("P1", "V1", "*", "I1"));
      tracer.Arithmetics.Enable("P1", true);
      ISmuDirectSamplerBuffer<double, double> buffer = Run();
      // The one enabled operation gives one sampler, whose samples are the product.
      IList<Sample<double, double>> product = tracer.QueryArithmeticSamplers().Single().Value.Samples;
      Assert.Equal(2446, product.Count);
      // The first sample falls inside the 2 V pulse: 2 V × 2 mA = 4 mW.
      Assert.Equal(4e-3, product[0].Y, 15);
      // Each product sample sits at the time of its voltage sample and equals that voltage times
      // the matching current.
      Assert.All(product.Zip(buffer.Voltage.Zip(buffer.Current)), x =>
      {
        Assert.Equal(x.Second.First.X, x.First.X, 12);
        Assert.Equal(x.Second.First.Y * x.Second.Second.Y, x.First.Y, 15);
      });
    }

    [Fact]
    public void TheTraitsImageIsKeptAndSavedWithTheSettingsAsAreTheOperations()
    {
      byte[] image = { 0, 1, 127, 128, 255 };
      // The traits image is stored as an opaque byte array and must come back unchanged.
      tracer.StoreDirectSamplingTraits(image);
      tracer.Arithmetics.Add(new ArithmeticBinomialOperation("P1", "V1", "*", "I1"));
      tracer.Arithmetics.Add(new ArithmeticBinomialOperation("R1", "V2", "/", "I2"));
      // Only R1 is enabled; P1 stays disabled.
      tracer.Arithmetics.Enable("R1", true);
      IIvTracer<double, double> loaded = new IvTracer(instrument.Context);
      loaded.ReadSetting(new XmlSetReader(Saved(tracer.WriteSetting)));
      Assert.Equal(image, tracer.RecallDirectSamplingTraits());
      Assert.Equal(image, loaded.RecallDirectSamplingTraits());
      ArithmeticOperationSetting arithmetics = (ArithmeticOperationSetting)loaded.Arithmetics;
      // Only the enabled operation's operands are enumerated after loading, so the enabled flags
      // are saved with the operations.
      Assert.Equal(new[] { "V2", "I2" }, arithmetics.EnumerateOperands());
      // Resetting the samplers gives one sampler only, for the enabled division.
      Assert.Equal("/", arithmetics.ResetSamplers(0, 0).Single().Key.Operator);
    }
  }
}
