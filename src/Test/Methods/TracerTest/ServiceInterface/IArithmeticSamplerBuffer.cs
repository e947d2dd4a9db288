using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A waveform as the arithmetic reads or writes it: its samples in the order of X.
  /// </summary>
  public interface IArithmeticSamplerBuffer<TX, TY>
  {
    IList<Sample<TX, TY>> Samples { get; }
  }
}
