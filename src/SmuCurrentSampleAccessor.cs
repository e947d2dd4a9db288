using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's sampled current as an arithmetic waveform, taken from its buffer when made.
  /// </summary>
  public class SmuCurrentSampleAccessor : ArithmeticSamplerBuffer
  {
    public SmuCurrentSampleAccessor(ISmuDirectSamplerBuffer<double, double> buffer) : base(buffer.Current) { }
  }
}
