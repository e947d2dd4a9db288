using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// How a current measure range is chosen: automatically (the fixed measure range follows the compliance, see
  /// SmuFixedRanging).
  /// </summary>
  public class SmuImRanging : Descriptor
  {
    public static readonly SmuImRanging ImAuto = new SmuImRanging("AUTO");

    protected SmuImRanging(string name) : base(name) { }
  }
}
