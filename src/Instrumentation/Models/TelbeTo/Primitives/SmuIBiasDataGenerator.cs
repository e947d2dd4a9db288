using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The current series of a current bias channel, at the resolution of the range the ranging picks for it.
  /// </summary>
  public class SmuIBiasDataGenerator : SmuBiasDataGenerator
  {
    public SmuIBiasDataGenerator(DatumDescriptor iDatum, SmuTraits traits, SmuIsRanging ranging, double source)
      : base(iDatum, source, traits.GetIsRange(ranging, source).Resolution)
    {
    }
  }
}
