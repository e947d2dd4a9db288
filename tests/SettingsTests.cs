using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

namespace TracerTest.Tests
{
  public class SettingsTests
  {
    private static readonly IvTracerSettingXferEntry.SecondarySweepCommonEntry Entry = new IvTracerSettingXferEntry().Secondary.Common;

    private static Range<double, double> Box(double x0, double y0, double x1, double y1)
    {
      return new Range<double, double>(new Sample<double, double>(x0, y0), new Sample<double, double>(x1, y1));
    }

    [Fact]
    public void StopRangeIsSetTestedAndCleared()
    {
      IStopCondition<double, double> stop = new StopCondition<double, double>(null);
      Assert.True(stop.IsNull);
      stop.StopRange = Box(0, -1e-3, 5, 1e-3);
      Assert.False(stop.IsNull);
      Assert.Equal(5, stop.StopRange.Maximum.X);
      stop.Nullify();
      Assert.True(stop.IsNull);
      stop.StopRange = Box(1, 2, 1, 2);
      Assert.True(stop.IsNull);
    }

    [Fact]
    public void SettingSavedToFileReadsBackIntoFreshSetting()
    {
      SmuSecondarySweepCommonSetting saved = new SmuSecondarySweepCommonSetting(null);
      ((ISmuSecondarySweepCommonSetting)saved).HoldTime = new FullScaleQualifiedDouble(0.25);
      saved.StepCount = 11;
      XmlSetWriter file = new XmlSetWriter();
      saved.Write(Xfer.Argue<ISetWriter, IvTracerSettingXferEntry.SecondarySweepCommonEntry>(file, Entry));
      string path = Path.GetTempFileName();
      file.Save(path);

      SmuSecondarySweepCommonSetting loaded = new SmuSecondarySweepCommonSetting(null);
      loaded.Read(Xfer.Argue<ISetReader, IvTracerSettingXferEntry.SecondarySweepCommonEntry>(XmlSetReader.Load(path), Entry));
      File.Delete(path);
      Assert.Equal(11, loaded.StepCount);
      Assert.Equal(0.25, loaded.HoldTime.Value);
    }

    [Fact]
    public void AbsentOptionalValueKeepsTheSettingAndReadValuesAreClipped()
    {
      SmuSecondarySweepCommonSetting setting = new SmuSecondarySweepCommonSetting(null);
      ((ISmuSecondarySweepCommonSetting)setting).HoldTime = new FullScaleQualifiedDouble(2);
      XDocument file = XDocument.Parse("<SecondarySweepCommonEntry><NumberOfSteps>500</NumberOfSteps></SecondarySweepCommonEntry>");
      setting.Read(Xfer.Argue<ISetReader, IvTracerSettingXferEntry.SecondarySweepCommonEntry>(new XmlSetReader(file), Entry));
      Assert.Equal(101, setting.StepCount);
      Assert.Equal(2, setting.HoldTime.Value);
    }

    private class Level : ScpiCommand
    {
      public double Source;
      public override string Text { get { return ":SOUR" + Suffix + ":VOLT " + Format(Source); } }
    }

    private class LevelSetting : InstrumentalSetting
    {
      public readonly Command<Level> Level = new Command<Level>();
      public LevelSetting() : base(null) { }
      protected override void CollectSetting(List<ICommandCache> commands) { commands.Add(Level); }
    }

    [Fact]
    public void CollectUpdatesAppendsOnlyCommandsChangedSinceTheyWereSent()
    {
      LevelSetting setting = new LevelSetting();
      List<ICommandCache> updates = new List<ICommandCache>();
      Assert.Equal(1, setting.CollectUpdates(updates));
      updates[0].Cache();
      Assert.Equal(0, setting.CollectUpdates(new List<ICommandCache>()));
      setting.Level.Buffer.Source = 1.5;
      Assert.Equal(1, setting.CollectUpdates(new List<ICommandCache>()));
    }
  }
}
