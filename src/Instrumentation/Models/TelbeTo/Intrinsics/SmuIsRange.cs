namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A current source range of an SMU.
  /// </summary>
  public class SmuIsRange : SmuRange
  {
    public SmuIsRange(double nominalValue, double absMaxValue, double resolution) : base(nominalValue, absMaxValue, resolution) { }
  }
}
