/*
 * Creates an ISmuDirectSampler for an Smu within a setup context.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuDirectSamplerFactory
  {
    ISmuDirectSampler Create(ISetupContext context, Smu unit);
  }
}
