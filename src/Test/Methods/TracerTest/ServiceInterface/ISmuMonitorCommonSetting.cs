using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// Measurement aperture and aperture delay shared by all channels, and the direct-sampling window.
  /// </summary>
  public interface ISmuMonitorCommonSetting
  {
    IQualifiedDouble ApertureTime { get; set; }
    IQualifiedDouble[] ApertureTimes { get; }
    IQualifiedDouble ActualApertureDelay { get; }
    IQualifiedDouble ApertureDelay { get; set; }
    IQualifiedDouble[] ApertureDelays { get; }
    ISmuDirectSamplingCommonSetting DirectSampling { get; }
  }
}
