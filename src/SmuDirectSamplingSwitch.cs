using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's sampler with the user's switch. Suspend and Resume pause and restore sampling without
  /// changing Enabled.
  /// </summary>
  public class SmuDirectSamplingSwitch
  {
    private bool suspended;

    public SmuDirectSamplingSwitch(ISmuDirectSampler sampler)
    {
      Sampler = sampler;
    }

    public ISmuDirectSampler Sampler { get; private set; }

    public bool Operable { get { return !(Sampler is NullSmuDirectSampler); } }

    public bool Enabled { get; set; }

    public void Assign(Smu unit)
    {
      Sampler.Assign(unit);
    }

    public void Suspend()
    {
      suspended = true;
    }

    public void Resume()
    {
      suspended = false;
    }
  }
}
