/*
 * Parses text in two steps: IntParser yields an integer, then SweepMode.Decode maps that code to a
 * SweepMode.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public class SweepModeParser : IParser<SweepMode>
  {
    public SweepMode Parse(string value)
    {
      return SweepMode.Decode(new IntParser().Parse(value));
    }
  }
}
