namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A voltage source range of an SMU.
  /// </summary>
  public class SmuVsRange : SmuRange
  {
    public SmuVsRange(double nominalValue, double absMaxValue, double resolution) : base(nominalValue, absMaxValue, resolution) { }
  }
}
