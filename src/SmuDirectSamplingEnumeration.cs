using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The channels whose direct sampling the tracer drives, each with its data names.
  /// </summary>
  public delegate IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> SmuDirectSamplingEnumeration();
}
