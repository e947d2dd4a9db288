namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The manual integration time of the high-speed ADC. Its unit is 1/400 of a power-line cycle (a stated choice):
  /// 50 µs at 50 Hz, the unit the settings convert seconds with.
  /// </summary>
  public class IntegTimeHsManual : IntegTime
  {
    private readonly double lineFrequency;

    public IntegTimeHsManual(double lineFrequency)
    {
      this.lineFrequency = lineFrequency;
    }

    public double ToSeconds() => Coeff / (400 * lineFrequency);
  }
}
