namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>Logarithmic spacing, run there and back.</summary>
  public class LogDoubleSweepMode : LogSweepMode
  {
    internal LogDoubleSweepMode(int code) : base(code, DoubleLocus) { }
  }
}
