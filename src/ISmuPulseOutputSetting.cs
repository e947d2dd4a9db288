using System;
using Agilent.B1500.Instrumentation.Models.AgB2900A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuPulseOutputSetting : ISmuPulseBaseSetting
  {
    event EventHandler PulseSet;

    SmuPulseTimingTraits Timing { get; }
  }
}
