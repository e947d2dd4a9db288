using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

namespace TracerTest.Tests
{
  /// <summary>
  /// A 2 V pulse on a 0.5 V base, 1 ms wide from the start of a 5 ms period, into the stand-in's 1 kΩ; the pulsed
  /// measurement samples 110 µs to 5 ms of it.
  /// </summary>
  public class DirectSamplingTests
  {
    private readonly Instrument instrument = new Instrument(1, 2);
    private readonly SmuPulseCommonSetting pulse;
    private readonly SmuIvBiasChannelSetting bias;
    private readonly ISmuDirectSamplingCommonOperator sampling;

    public DirectSamplingTests()
    {
      pulse = new SmuPulseCommonSetting(instrument.Context);
      bias = new SmuIvBiasChannelSetting(instrument.Context, Instrument.Unit(1), SmuOutputMode.VoltagePulsing, pulse) { VName = "V1", IName = "I1" };
      ISmuChannelSetting<ISmuBiasChannelSetting> channel = bias;
      channel.Function.Source = new FullScaleQualifiedDouble(2);
      channel.Function.Compliance = new FullScaleQualifiedDouble(0.01);
      channel.Pulse.PulseBase = new FullScaleQualifiedDouble(0.5);
      bias.DirectSampling.Enabled = true;
      sampling = ((ISmuMeasurementCommonSetting)pulse).DirectSampling.Charge(() => new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>
      {
        new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(bias, bias.DirectSampling)
      });
    }

    // Sets up as a run does, triggers one step and feeds the sampler when it has data.
    private ISmuDirectSamplerBuffer<double, double> Step()
    {
      sampling.Sync().Index();
      pulse.SetChNumInfo(bias.GetChNumInfo());
      pulse.SetUp();
      bias.SetUp();
      instrument.Mainframe.Frames[0].WriteLine(":INIT (@1)");
      if (bias.DirectSampling.Operation.Flush()) bias.DirectSampling.Operation.Feed();
      return bias.DirectSampling.Buffer;
    }

    [Fact]
    public void AResumedChannelSamplesItsPulseAgainstTime()
    {
      sampling.Resume();
      ISmuDirectSamplerBuffer<double, double> buffer = Step();
      IList<Sample<double, double>> voltage = buffer.Voltage;
      Assert.Equal(2446, voltage.Count);
      Assert.Equal(110e-6, voltage[0].X, 12);
      Assert.Equal(2e-6, voltage[1].X - voltage[0].X, 12);
      Assert.All(voltage.Where(x => Math.Abs(x.X - 1e-3) > 1e-6), x => Assert.Equal(x.X < 1e-3 ? 2 : 0.5, x.Y));
      Assert.Equal(voltage.Select(x => x.Y / 1000), buffer.Current.Select(x => x.Y));
    }

    [Fact]
    public void SuspendedTheChannelRecordsNothing()
    {
      sampling.Resume();
      Step();
      sampling.Suspend().Charge(() => new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>());
      Step();
      Assert.Equal("OFF", instrument.Mainframe.Frames[0].Setting(1, ":SENS:SAMP:STAT"));
      Assert.False(bias.DirectSampling.Operation.Flush());
    }

    [Fact]
    public void AProductOfSampledWaveformsIsTakenOnTheTwoMicrosecondGrid()
    {
      sampling.Resume();
      ISmuDirectSamplerBuffer<double, double> buffer = Step();
      ArithmeticOperationSetting arithmetics = new ArithmeticOperationSetting(instrument.Context);
      ((IArithmeticOperationSetting)arithmetics).Add(new ArithmeticBinomialOperation("P1", "V1", "*", "I1"));
      ((IArithmeticOperationSetting)arithmetics).Enable("P1", true);

      // As IvTracer.ApplyArithmetics drives it.
      double delay = sampling.Delay.Value, duration = sampling.Duration.Value;
      ArithmeticVariableIndexer<double> indexer = new ArithmeticVariableIndexer<double>(delay);
      List<KeyValuePair<string, IArithmeticOperand>> operands = new List<KeyValuePair<string, IArithmeticOperand>>
      {
        new KeyValuePair<string, IArithmeticOperand>("V1", new ArithmeticVariableSequence<double>(indexer, new SmuVoltageSampleAccessor(buffer))),
        new KeyValuePair<string, IArithmeticOperand>("I1", new ArithmeticVariableSequence<double>(indexer, new SmuCurrentSampleAccessor(buffer)))
      };
      foreach (KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer> x in arithmetics.ResetSamplers(delay, duration))
        operands.Add(new KeyValuePair<string, IArithmeticOperand>(x.Key.ID, new ArithmeticVariableSequence<double>(indexer, x.Value)));
      List<IList<IArithmeticOperator>> stacks = new List<IList<IArithmeticOperator>>();
      arithmetics.Compose(operands, stacks);
      for (int step = 0, divisions = LinearInterpolation.Divide(duration, 2e-6); step <= divisions; step++)
      {
        indexer.Index = LinearInterpolation.Interpolate(step, delay, delay + duration, divisions);
        ArithmeticBinomial.Operate(stacks);
      }

      IList<Sample<double, double>> product = arithmetics.GetSamplers().Single().Value.Samples;
      Assert.Equal(2446, product.Count);
      Assert.Equal(4e-3, product[0].Y, 15);
      Assert.All(product.Zip(buffer.Voltage.Zip(buffer.Current)), x => Assert.Equal(x.Second.First.Y * x.Second.Second.Y, x.First.Y, 15));
    }

    [Fact]
    public void OperationsAndWhichAreEnabledAreSavedWithTheSettings()
    {
      IvTracerSettingXferEntry.ArithmeticsEntry entry = new IvTracerSettingXferEntry().Arithmetics;
      ArithmeticOperationSetting saved = new ArithmeticOperationSetting(null), loaded = new ArithmeticOperationSetting(null);
      ((IArithmeticOperationSetting)saved).Add(new ArithmeticBinomialOperation("P1", "V1", "*", "I1"));
      ((IArithmeticOperationSetting)saved).Add(new ArithmeticBinomialOperation("R1", "V2", "/", "I2"));
      ((IArithmeticOperationSetting)saved).Enable("R1", true);
      XmlSetWriter file = new XmlSetWriter();
      saved.Write(Xfer.Argue<ISetWriter, IvTracerSettingXferEntry.ArithmeticsEntry>(file, entry));
      string path = Path.GetTempFileName();
      file.Save(path);
      loaded.Read(Xfer.Argue<ISetReader, IvTracerSettingXferEntry.ArithmeticsEntry>(XmlSetReader.Load(path), entry));
      File.Delete(path);
      Assert.Equal(new[] { "V2", "I2" }, loaded.EnumerateOperands());
      Assert.Equal("/", loaded.ResetSamplers(0, 0).Single().Key.Operator);
    }
  }
}
