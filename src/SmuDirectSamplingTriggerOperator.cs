namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// How sampling is armed against the sweeps: every step (one trigger of the secondary sweep) records one pulse
  /// period, that of the primary sweep's last point in the step, its stop (for a double sweep, its turning point).
  /// </summary>
  public class SmuDirectSamplingTriggerOperator
  {
    private readonly SmuPrimarySweepSetting primary;

    public SmuDirectSamplingTriggerOperator(SmuPrimarySweepSetting primary, SmuSecondarySweepSetting secondary)
    {
      this.primary = primary;
    }

    /// <summary>
    /// The point of the step whose period is recorded; 0 without a primary channel.
    /// </summary>
    public int Point
    {
      get { return primary.Channel.IsNull ? 0 : primary.InterlacedStepCount - 1; }
    }
  }
}
