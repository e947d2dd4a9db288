using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// Values a setting makes for its unit.
  /// </summary>
  public static class SetupIntrinsic
  {
    /// <summary>
    /// The power compliance in watts, at full precision; 0 means none.
    /// </summary>
    public static IQualifiedDouble CreatePwrCmp(this Smu unit, double watts)
    {
      return new FullScaleQualifiedDouble(watts);
    }
  }
}
