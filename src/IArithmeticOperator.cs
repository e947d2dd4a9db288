namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// One step of an evaluation stack, done at the arithmetic's current time.
  /// </summary>
  public interface IArithmeticOperator
  {
    void Operate();
  }
}
