namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :ABOR — aborts the runs of every channel of the frame.
  /// </summary>
  public class Abor : ScpiCommand
  {
    public override string Text { get { return ":ABOR"; } }
  }
}
