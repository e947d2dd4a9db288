namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The smallest range that covers the value.
  /// </summary>
  public class SmuIsAutoRanging : SmuIsRanging
  {
    public SmuIsAutoRanging() : base("AUTO") { }
  }
}
