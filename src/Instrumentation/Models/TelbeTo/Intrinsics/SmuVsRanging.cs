using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// How a voltage source range is chosen.
  /// </summary>
  public class SmuVsRanging : Descriptor
  {
    public static readonly SmuVsRanging VsAuto = new SmuVsAutoRanging();

    protected SmuVsRanging(string name) : base(name) { }
  }
}
