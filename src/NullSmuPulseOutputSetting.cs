using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The output of a pulse setting that pulses nothing: the timing of the virtual SMU, a base of 0 that
  /// ignores sets, no choices, and no PulseSet ever raised.
  /// </summary>
  public class NullSmuPulseOutputSetting : ISmuPulseOutputSetting
  {
    public event EventHandler PulseSet { add { } remove { } }

    public SmuPulseTimingTraits Timing { get { return SmuPulseTimingTraits.VirtualSmu; } }

    public IQualifiedDouble PulseBase
    {
      get { return new FullScaleQualifiedDouble(0); }
      set { }
    }

    public IQualifiedDouble[] PulseBases { get { return new IQualifiedDouble[0]; } }
  }
}
