using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The samples a direct sampler has taken in the last step: voltage and current against time (X).
  /// </summary>
  public interface ISmuDirectSamplerBuffer<TX, TY>
  {
    IList<Sample<TX, TY>> Voltage { get; }
    IList<Sample<TX, TY>> Current { get; }
  }
}
