namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :SYST:LFR? — the power-line frequency of the instrument, in Hz.
  /// </summary>
  public class SystLfrQ : ScpiCommand
  {
    public override string Text { get { return ":SYST:LFR?"; } }
  }
}
