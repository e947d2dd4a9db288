/*
 * Each settable value of the primary sweep channel is paired with a read-only property offering
 * its choices: a descriptor set for each of the two ranges, and an array for each quantity.
 */
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The primary sweep channel as the user edits it: sweep ends, compliance and their choices.
  /// </summary>
  public interface ISmuPrimarySweepChannelSetting
  {
    IDescriptor SweepRange { get; set; }
    IDescriptorSet SweepRanges { get; }
    IQualifiedDouble Start { get; set; }
    IQualifiedDouble[] Starts { get; }
    IQualifiedDouble Stop { get; set; }
    IQualifiedDouble[] Stops { get; }
    /// <summary>
    /// Step has no setter and no list of choices, unlike every other quantity here.
    /// </summary>
    IQualifiedDouble Step { get; }
    IDescriptor ComplianceRange { get; set; }
    IDescriptorSet ComplianceRanges { get; }
    IQualifiedDouble Compliance { get; set; }
    IQualifiedDouble[] Compliances { get; }
    IQualifiedDouble PowerCompliance { get; set; }
    IQualifiedDouble[] PowerCompliances { get; }
    IQualifiedDouble OutputVoltageComparison { get; set; }
    IQualifiedDouble[] OutputVoltageComparisons { get; }
  }
}
