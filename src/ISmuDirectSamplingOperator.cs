using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's direct sampling as the tracer drives it: the operation, and suspending and resuming it.
  /// </summary>
  public interface ISmuDirectSamplingOperator : ISmuDirectSampling
  {
    ISmuDirectSamplerOperation Operation { get; }
    ISmuDirectSamplingOperator Suspend();
    ISmuDirectSamplingOperator Resume();
  }
}
