namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A direct sampler's setting.
  /// </summary>
  public interface ISmuDirectSamplerSetting
  {
  }
}
