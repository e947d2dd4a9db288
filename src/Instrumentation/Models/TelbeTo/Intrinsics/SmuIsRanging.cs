using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// How a current source range is chosen.
  /// </summary>
  public class SmuIsRanging : Descriptor
  {
    public static readonly SmuIsRanging IsAuto = new SmuIsAutoRanging();

    protected SmuIsRanging(string name) : base(name) { }
  }
}
