using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The direct sampling of a pulsed measurement: its window runs from the sampling origin to the sampling
  /// end of the pulse timing.
  /// </summary>
  public class SmuDirectSamplingCommonSetting : ISmuDirectSamplingCommonOperator
  {
    private readonly ISetupContext context;
    private readonly ISmuDirectSamplingTiming timing;

    public SmuDirectSamplingCommonSetting(ISetupContext context, ISmuDirectSamplingTiming timing)
    {
      this.context = context;
      this.timing = timing;
    }

    public IQualifiedDouble Delay { get { return timing.SamplingOrigin; } }

    public IQualifiedDouble Duration { get { return new FullScaleQualifiedDouble(timing.SamplingEnd.Value - timing.SamplingOrigin.Value); } }

    public ISmuDirectSamplingCommonOperator Resume() { return this; }

    public ISmuDirectSamplingCommonOperator Suspend() { return this; }

    public ISmuDirectSamplingCommonOperator Sync() { return this; }

    public ISmuDirectSamplingCommonOperator Index() { return this; }

    public ISmuDirectSamplingCommonOperator Unindex() { return this; }
  }
}
