using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The direct sampling of a pulsed measurement: its window runs from the sampling origin to the sampling
  /// end of the pulse timing. Sync passes the window and the state to the samplers of the charged channels:
  /// they sample only while resumed and indexed (from a run's set-up to its set-down).
  /// </summary>
  public class SmuDirectSamplingCommonSetting : ISmuDirectSamplingCommonOperator
  {
    private readonly ISmuDirectSamplingTiming timing;
    private SmuDirectSamplingTriggerOperator trigger;
    private SmuDirectSamplingEnumeration enumeration = () => new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>();
    private bool resumed;
    private bool indexed;

    public SmuDirectSamplingCommonSetting(ISetupContext context, ISmuDirectSamplingTiming timing)
    {
      this.timing = timing;
    }

    public IQualifiedDouble Delay { get { return timing.SamplingOrigin; } }

    public IQualifiedDouble Duration { get { return new FullScaleQualifiedDouble(timing.SamplingEnd.Value - timing.SamplingOrigin.Value); } }

    public ISmuDirectSamplingCommonOperator PresetArming(SmuDirectSamplingTriggerOperator trigger)
    {
      this.trigger = trigger;
      return this;
    }

    public ISmuDirectSamplingCommonOperator Charge(SmuDirectSamplingEnumeration enumeration)
    {
      this.enumeration = enumeration;
      return this;
    }

    public ISmuDirectSamplingCommonOperator Resume()
    {
      resumed = true;
      return this;
    }

    /// <summary>
    /// Suspends the channels charged now, before a Charge can replace them.
    /// </summary>
    public ISmuDirectSamplingCommonOperator Suspend()
    {
      resumed = false;
      return Sync();
    }

    /// <summary>
    /// The recorded period is that of the trigger operator's point: it starts that many sampling ends (pulse
    /// periods) after the step's trigger.
    /// </summary>
    public ISmuDirectSamplingCommonOperator Sync()
    {
      double offset = trigger == null ? 0 : trigger.Point * timing.SamplingEnd.Value;
      foreach (KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> x in enumeration())
      {
        if (resumed && indexed) x.Value.Resume(); else x.Value.Suspend();
        x.Value.Operation.Preset(offset, Delay.Value, Duration.Value);
      }
      return this;
    }

    public ISmuDirectSamplingCommonOperator Index()
    {
      indexed = true;
      return Sync();
    }

    public ISmuDirectSamplingCommonOperator Unindex()
    {
      indexed = false;
      return Sync();
    }
  }
}
