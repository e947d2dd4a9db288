namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :SYST:ERR? — takes the oldest error from the instrument's queue (ErrorCode.Parse reads the reply).
  /// </summary>
  public class SystErrQ : ScpiCommand
  {
    public override string Text { get { return ":SYST:ERR?"; } }
  }
}
