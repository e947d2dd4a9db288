/*
 * Settings add their command caches to a caller-owned list and return an int.
 */
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface IInstrumentalSetting
  {
    int Collect(List<ICommandCache> commands);
  }
}
