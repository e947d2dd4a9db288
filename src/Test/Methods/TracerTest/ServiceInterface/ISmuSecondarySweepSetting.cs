namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The secondary sweep: its common setting and its channel.
  /// </summary>
  public interface ISmuSecondarySweepSetting
  {
    ISmuSecondarySweepCommonSetting Common { get; }
    ISmuChannelSetting<ISmuSecondarySweepChannelSetting> Channel { get; }
  }
}
