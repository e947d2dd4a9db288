/*
 * Counterpart to SweepModeParser: writes a SweepMode as the integer text of its Code through
 * IntTextizer.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public class SweepModeTextizer : ITextizer<SweepMode>
  {
    public string Textize(SweepMode value)
    {
      return new IntTextizer().Textize(value.Code);
    }
  }
}
