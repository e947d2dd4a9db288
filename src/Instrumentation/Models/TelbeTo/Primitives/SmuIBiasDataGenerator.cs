using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The current series of a current bias channel, the twin of SmuVBiasDataGenerator.
  /// </summary>
  public class SmuIBiasDataGenerator : SmuVBiasDataGenerator
  {
    public SmuIBiasDataGenerator(DatumDescriptor iDatum, SmuTraits traits, SmuIsRanging range, double source)
      : base(iDatum, source, traits.GetIsRange(range, source).Resolution)
    {
    }
  }
}
