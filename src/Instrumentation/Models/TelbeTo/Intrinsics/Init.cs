namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :INIT (@2,3) — starts the armed run of the listed channels (slot numbers) of one frame.
  /// </summary>
  public class Init : ScpiCommand
  {
    public Init(int[] slots) { Slots = slots; }
    public int[] Slots { get; private set; }
    public override string Text { get { return ":INIT (@" + string.Join(",", Slots) + ")"; } }
  }
}
