/*
 * Checks that each of the four sweep modes is written by the textizer as the text of its Code and
 * parsed back. Also checks that the descriptor map converts modes to and from named descriptors,
 * lists all four in a fixed order, and rejects an unknown name.
 */
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Xunit;

namespace TracerTest.Tests
{
  public class SweepModeTests
  {
    [Fact]
    public void SweepModeIsWrittenAsItsCodeAndReadBack()
    {
      foreach (SweepMode mode in new[] { SweepMode.LinearSingle, SweepMode.LogSingle, SweepMode.LinearDouble, SweepMode.LogDouble })
      {
        string text = new SweepModeTextizer().Textize(mode);
        Assert.Equal(mode.Code.ToString(), text);
        // Assert.Same requires the parser to return the very same mode instance, not an equal
        // copy.
        Assert.Same(mode, new SweepModeParser().Parse(text));
      }
    }

    [Fact]
    public void SweepModeMapsToAndFromItsDescriptor()
    {
      SweepModeDescriptorMap map = new SweepModeDescriptorMap();
      Assert.Equal("LOG-DBL", map.Map(SweepMode.LogDouble).Name);
      Assert.Same(SweepMode.LinearDouble, map.Map(new Descriptor("LIN-DBL")));
      Assert.Equal(new[] { "LIN-SGL", "LOG-SGL", "LIN-DBL", "LOG-DBL" }, System.Linq.Enumerable.Select(map.Describe(), x => x.Name));
      // A name outside the four listed must throw rather than fall back to a default mode.
      Assert.Throws<ArgumentException>(() => map.Map(new Descriptor("LIN-TPL")));
    }
  }
}
