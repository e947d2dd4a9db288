namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The measurement settings shared by all channels, as the tracer exposes them.
  /// </summary>
  public interface ISmuCommonSetting
  {
  }
}
