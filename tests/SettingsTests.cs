/*
 * Tests two settings apart from a tracer: a stop condition's range and its null state, and how a
 * secondary sweep's common setting is read from a settings file.
 */
using System.Xml.Linq;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using Xunit;

namespace TracerTest.Tests
{
  public class SettingsTests
  {
    private static Range<double, double> Box(double x0, double y0, double x1, double y1)
    {
      return new Range<double, double>(new Sample<double, double>(x0, y0), new Sample<double, double>(x1, y1));
    }

    [Fact]
    public void StopRangeIsSetTestedAndCleared()
    {
      // A new stop condition starts null.
      IStopCondition<double, double> stop = new StopCondition<double, double>(null);
      Assert.True(stop.IsNull);
      stop.StopRange = Box(0, -1e-3, 5, 1e-3);
      Assert.False(stop.IsNull);
      Assert.Equal(5, stop.StopRange.Maximum.X);
      stop.Nullify();
      Assert.True(stop.IsNull);
      // A box with no area sets the condition back to null.
      stop.StopRange = Box(1, 2, 1, 2);
      Assert.True(stop.IsNull);
    }

    [Fact]
    public void AbsentOptionalValueKeepsTheSettingAndReadValuesAreClipped()
    {
      SmuSecondarySweepCommonSetting setting = new SmuSecondarySweepCommonSetting(null);
      ((ISmuSecondarySweepCommonSetting)setting).HoldTime = Instrument.Q(2);
      // The entry gives only the step count, and no hold time.
      ISetReader file = new XmlSetReader(XDocument.Parse("<SecondarySweepCommonEntry><NumberOfSteps>500</NumberOfSteps></SecondarySweepCommonEntry>"));
      setting.Read(Xfer.Argue(file, new IvTracerSettingXferEntry().Secondary.Common));
      // The read step count of 500 is clipped to 101.
      Assert.Equal(101, setting.StepCount);
      // The hold time, absent from the file, keeps its 2 s.
      Assert.Equal(2, setting.HoldTime.Value);
    }
  }
}
