/*
 * Sweep description that can be read as mode, step counts, interlacing and duplex indexers, sample
 * total and division, and gain, with write-only outputMode and chNumInfo properties.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISweepSetting : ISweepTiming
  {
    SweepMode Mode { get; }

    int StepCount { get; }

    IIndexer Interlacing { get; }

    int InterlacedStepCount { get; }

    int TotalSampleCount { get; }

    int SampleDivision { get; }

    IIndexer Duplex { get; }

    double Gain { get; }

    SmuOutputMode outputMode { set; }

    Channel chNumInfo { set; }
  }
}
