namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A waveform at the arithmetic's current time: read its value there, or write one there.
  /// </summary>
  public interface IArithmeticOperand
  {
    double Value { get; set; }
  }
}
