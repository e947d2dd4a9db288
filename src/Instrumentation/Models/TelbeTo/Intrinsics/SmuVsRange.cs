namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A voltage source range of an SMU.
  /// </summary>
  public class SmuVsRange
  {
    public SmuVsRange(double nominalValue, double absMaxValue, double resolution)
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
