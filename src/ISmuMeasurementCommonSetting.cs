/*
 * Shared SMU measurement setting with command collection and timing, plus an interval, an
 * auto-sweep-aborting flag, a direct-sampling operator, and presets for the ADC, the channel
 * number and the monitor channels.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuMeasurementCommonSetting :
    IInstrumentalSetting,
    ISmuMeasurementTiming
  {
    bool AutoSweepAborting { get; set; }

    double Interval { get; }

    ISmuDirectSamplingCommonOperator DirectSampling { get; }

    bool TestStillness();

    void PresetAdcSetting();

    void SetChNumInfo(Channel value);

    void PresetMonitorChannels(Channel[] channels);
  }
}
