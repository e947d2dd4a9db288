namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The options the host hands a tracer test; the tracer keeps them in SmuCommonSetting.Options.
  /// </summary>
  public interface ITracerTestOptions
  {
  }
}
