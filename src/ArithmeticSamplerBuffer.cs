using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A waveform the arithmetic reads or writes; made empty, it takes an operation's results against time.
  /// </summary>
  public class ArithmeticSamplerBuffer : IArithmeticSamplerBuffer<double, double>
  {
    public ArithmeticSamplerBuffer()
      : this(new List<Sample<double, double>>())
    {
    }

    protected ArithmeticSamplerBuffer(IList<Sample<double, double>> samples)
    {
      Samples = samples;
    }

    public IList<Sample<double, double>> Samples { get; private set; }
  }
}
