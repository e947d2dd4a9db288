namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>Linear spacing, run there and back.</summary>
  public class LinearDoubleSweepMode : LinearSweepMode
  {
    internal LinearDoubleSweepMode(int code) : base(code, DoubleLocus) { }
  }
}
