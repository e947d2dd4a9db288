using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A channel's sampled voltage as an arithmetic waveform, taken from its buffer when made.
  /// </summary>
  public class SmuVoltageSampleAccessor : ArithmeticSamplerBuffer
  {
    public SmuVoltageSampleAccessor(ISmuDirectSamplerBuffer<double, double> buffer) : base(buffer.Voltage) { }
  }
}
