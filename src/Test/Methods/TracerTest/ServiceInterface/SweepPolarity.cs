namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A sweep one way (Single) or out and back through both polarities (Bipolar).
  /// </summary>
  public enum SweepPolarity
  {
    Single,
    Bipolar
  }
}
