namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The primary sweep: its common setting and its channel.
  /// </summary>
  public interface ISmuPrimarySweepSetting
  {
    ISmuPrimarySweepCommonSetting Common { get; }
    ISmuChannelSetting<ISmuPrimarySweepChannelSetting> Channel { get; }
  }
}
