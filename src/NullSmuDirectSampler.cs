using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The sampler of a unit that cannot sample directly: no commands, nothing to feed.
  /// </summary>
  public class NullSmuDirectSampler : ISmuDirectSampler
  {
    public int Collect(List<ICommandCache> commands)
    {
      return 0;
    }

    public void Assign(Smu unit)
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
