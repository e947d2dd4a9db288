namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>Logarithmic spacing of the sweep's steps.</summary>
  public class LogSweepMode : SweepMode
  {
    protected internal LogSweepMode(int code, int locus) : base(code, locus) { }
  }
}
