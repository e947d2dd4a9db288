using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Xunit;

namespace TracerTest.Tests
{
  public class RangeNominalValueFinderTests
  {
    [Theory]
    [InlineData(1.5, 2)]      // inside the 2 V range
    [InlineData(-2.05, 20)]   // past 2 V nominal, within its headroom: moves to the next range
    [InlineData(500, 500)]    // above every range: |value| comes back
    public void VoltageFinderGivesTheNominalValueOfTheCoveringRange(double value, double nominal)
    {
      Assert.Equal(nominal, SmuVsRangeNominalValueFinder.Find(new SmuTraits(), value));
    }

    [Theory]
    [InlineData(3e-6, 1e-5)]
    [InlineData(1.02e-3, 1e-2)]
    [InlineData(-2, 2)]
    public void CurrentFinderGivesTheNominalValueOfTheCoveringRange(double value, double nominal)
    {
      Assert.Equal(nominal, SmuIsRangeNominalValueFinder.Find(new SmuTraits(), value), 12);
    }
  }
}
