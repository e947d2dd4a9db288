namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A range of an SMU: its nominal value, the largest magnitude it reaches and its resolution.
  /// </summary>
  public abstract class SmuRange
  {
    protected SmuRange(double nominalValue, double absMaxValue, double resolution)
    {
      NominalValue = nominalValue;
      AbsMaxValue = absMaxValue;
      Resolution = resolution;
    }

    public double NominalValue { get; private set; }
    public double AbsMaxValue { get; private set; }
    public double Resolution { get; private set; }
  }
}
