using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The voltage series of a voltage bias channel, at the resolution of the range the ranging picks for it.
  /// </summary>
  public class SmuVBiasDataGenerator : SmuBiasDataGenerator
  {
    public SmuVBiasDataGenerator(DatumDescriptor vDatum, SmuTraits traits, SmuVsRanging ranging, double source)
      : base(vDatum, source, traits.GetVsRange(ranging, source).Resolution)
    {
    }
  }
}
