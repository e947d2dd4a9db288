namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// An ADC integration time, given as a coefficient of the ADC's time unit.
  /// </summary>
  public class IntegTime
  {
    public int Coeff { get; set; }
  }
}
