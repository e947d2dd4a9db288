namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>Linear spacing of the sweep's steps.</summary>
  public class LinearSweepMode : SweepMode
  {
    protected internal LinearSweepMode(int code, int locus) : base(code, locus) { }
  }
}
