using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Xunit;

namespace TracerTest.Tests
{
  public class TracerTests
  {
    // Places one retrieval of a 3-step sweep in 2 interlace passes as IvTracer.ContinueTracing does: each
    // division (sweep leg) of the samples at its own offset.
    private static void Arrange(InterlacedList<double> list, int divisions, int pass, double[] samples)
    {
      RetrievalSetting r = new RetrievalSetting(samples.Length, divisions, 2, pass, 3, 0, 0, 1, new Range<double, double>(), true);
      for (int division = 0, prime = r.SampleCount / divisions; division < divisions; division++)
      {
        list.Arrange(Interlace.PredicateCompleteAlignment(r) * division, Interlace.PredicateDirectionalOffset(division % 2 == 0, r), r.SampleIndexGain, samples, prime * division, prime);
      }
    }

    [Fact]
    public void InterlacePassesComeBackInSweepOrderWithTheReturnLegMirrored()
    {
      InterlacedList<double> single = new InterlacedList<double>(), dual = new InterlacedList<double>();
      Arrange(single, 1, 0, new double[] { 0, 1, 2 });
      Arrange(single, 1, 1, new double[] { 0.5, 1.5 });
      Arrange(dual, 2, 0, new double[] { 0, 1, 2, 2, 1, 0 });
      Arrange(dual, 2, 1, new double[] { 0.5, 1.5, 1.5, 0.5 });
      Assert.Equal(new double[] { 0, 0.5, 1, 1.5, 2 }, single.Values);
      Assert.Equal(new double[] { 0, 0.5, 1, 1.5, 2, 2, 1.5, 1, 0.5, 0 }, dual.Values);
    }

    private static ExtendedSample<IQualifiedDouble> At(double x, double y)
    {
      return new ExtendedSample<IQualifiedDouble>(new FullScaleQualifiedDouble(x), new FullScaleQualifiedDouble(y));
    }

    [Fact]
    public void StopRangeIsFoundOnceASampleLiesInItAndNeverWithoutOne()
    {
      IStopCondition<double, double> stop = new StopCondition<double, double>(null);
      StopRangeFinder none = new StopRangeFinder(stop);
      none.Find(At(0, 0));
      Assert.False(none.Found);

      stop.StopRange = new Range<double, double>(new Sample<double, double>(1, 1e-3), new Sample<double, double>(5, 1));
      StopRangeFinder finder = new StopRangeFinder(stop);
      finder.Find(At(0.5, 2e-3));
      finder.Find(At(2, 1e-4));
      Assert.False(finder.Found);
      finder.Find(At(2, 2e-3));
      finder.Find(At(3, 0));
      Assert.True(finder.Found);
    }
  }
}
