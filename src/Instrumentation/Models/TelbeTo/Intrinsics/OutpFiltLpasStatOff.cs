namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :OUTP2:FILT:LPAS:STAT OFF: the output low-pass filter off.
  /// </summary>
  public class OutpFiltLpasStatOff : WordCommand
  {
    public OutpFiltLpasStatOff() : base(":OUTP:FILT:LPAS:STAT", "OFF") { }
  }
}
