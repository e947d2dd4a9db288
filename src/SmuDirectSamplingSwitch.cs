using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's sampler with the user's switch: the sampler records while Enabled and not suspended. Suspend and
  /// Resume pause and restore sampling without changing Enabled; it starts suspended, until the tracer resumes it.
  /// </summary>
  public class SmuDirectSamplingSwitch
  {
    private bool suspended = true;
    private bool enabled;

    public SmuDirectSamplingSwitch(ISmuDirectSampler sampler)
    {
      Sampler = sampler;
    }

    public ISmuDirectSampler Sampler { get; private set; }

    public bool Operable { get { return !(Sampler is NullSmuDirectSampler); } }

    public bool Enabled
    {
      get { return enabled; }
      set { enabled = value; Apply(); }
    }

    public void Assign(Smu unit)
    {
      Sampler.Assign(unit);
    }

    public void Suspend()
    {
      suspended = true;
      Apply();
    }

    public void Resume()
    {
      suspended = false;
      Apply();
    }

    private void Apply()
    {
      Sampler.Switch(enabled && !suspended);
    }
  }
}
