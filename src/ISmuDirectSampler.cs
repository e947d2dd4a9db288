/*
 * Direct sampler for one SMU that combines the setting, double-typed buffer and operation
 * contracts with command collection; Assign binds the Smu unit.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuDirectSampler :
    IInstrumentalSetting,
    ISmuDirectSamplerSetting,
    ISmuDirectSamplerBuffer<double, double>,
    ISmuDirectSamplerOperation
  {
    void Assign(Smu unit);

    /// <summary>
    /// Whether the unit records on its trigger.
    /// </summary>
    void Switch(bool on);
  }
}
