namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :OUTP2:STAT ON|OFF: the channel's output switch.
  /// </summary>
  public class OutpStat : ScpiCommand
  {
    public bool State { get; set; }

    public override string Text => Render(":OUTP:STAT", State ? "ON" : "OFF");
  }
}
