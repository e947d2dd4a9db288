using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A bias channel as the user edits it: source, compliance and their choices.
  /// </summary>
  public interface ISmuBiasChannelSetting
  {
    IDescriptor SourceRange { get; set; }
    IDescriptorSet SourceRanges { get; }
    IQualifiedDouble Source { get; set; }
    IQualifiedDouble[] Sources { get; }
    IDescriptor ComplianceRange { get; set; }
    IDescriptorSet ComplianceRanges { get; }
    IQualifiedDouble Compliance { get; set; }
    IQualifiedDouble[] Compliances { get; }
    IQualifiedDouble OutputVoltageComparison { get; set; }
    IQualifiedDouble[] OutputVoltageComparisons { get; }
  }
}
