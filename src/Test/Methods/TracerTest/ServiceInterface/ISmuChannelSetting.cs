namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A channel as the user reaches it: whether a unit is assigned, its function, pulse and direct sampling.
  /// </summary>
  public interface ISmuChannelSetting<T>
  {
    bool IsNull { get; }
    T Function { get; }
    ISmuPulseChannelSetting Pulse { get; }
    ISmuDirectSampling DirectSampling { get; }
  }
}
