using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The sampler of a unit that cannot sample directly: no commands, nothing to feed, empty buffers.
  /// </summary>
  public class NullSmuDirectSampler : ISmuDirectSampler
  {
    public IList<Sample<double, double>> Voltage { get { return new List<Sample<double, double>>(); } }

    public IList<Sample<double, double>> Current { get { return new List<Sample<double, double>>(); } }

    public int Collect(List<ICommandCache> commands)
    {
      return 0;
    }

    public void Assign(Smu unit)
    {
    }

    public void Switch(bool on)
    {
    }

    public void Preset(double offset, double delay, double duration)
    {
    }

    public bool Flush()
    {
      return false;
    }

    public void Feed()
    {
    }
  }
}
