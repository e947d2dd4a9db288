namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The arithmetic operations on directly sampled data, as the tracer exposes them.
  /// </summary>
  public interface IArithmeticOperationSetting
  {
  }
}
