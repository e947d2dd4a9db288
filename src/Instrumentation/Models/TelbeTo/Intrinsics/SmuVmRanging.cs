using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// How a voltage measure range is chosen: automatically (the fixed measure range follows the compliance, see
  /// SmuFixedRanging).
  /// </summary>
  public class SmuVmRanging : Descriptor
  {
    public static readonly SmuVmRanging VmAuto = new SmuVmRanging("AUTO");

    protected SmuVmRanging(string name) : base(name) { }
  }
}
