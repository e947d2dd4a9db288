/*
 * Pulse base setting plus a PulseSet event and the pulse timing traits.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuPulseOutputSetting : ISmuPulseBaseSetting
  {
    event EventHandler PulseSet;

    SmuPulseTimingTraits Timing { get; }
  }
}
