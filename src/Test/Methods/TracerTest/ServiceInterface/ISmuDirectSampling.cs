namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A channel's direct sampling: whether its unit supports it, the user's switch, its setting and its buffer.
  /// </summary>
  public interface ISmuDirectSampling
  {
    bool Supporting { get; }
    bool Enabled { get; set; }
    ISmuDirectSamplerSetting Setting { get; }
    ISmuDirectSamplerBuffer<double, double> Buffer { get; }
  }
}
