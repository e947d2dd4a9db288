using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The base level of a pulsed output, with its choices.
  /// </summary>
  public interface ISmuPulseBaseSetting
  {
    IQualifiedDouble PulseBase { get; set; }
    IQualifiedDouble[] PulseBases { get; }
  }
}
