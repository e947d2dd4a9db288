/*
 * Stands in for direct sampling where a measurement has none. Delay and Duration each read as a
 * new zero, and every verb ignores any argument and returns this same instance, so callers can
 * chain verbs in any order with no effect.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The direct sampling of a measurement that has none: every verb does nothing; the window is empty.
  /// </summary>
  public class NullSmuDirectSamplingCommonSetting : ISmuDirectSamplingCommonOperator
  {
    public IQualifiedDouble Delay { get { return new FullScaleQualifiedDouble(0); } }

    public IQualifiedDouble Duration { get { return new FullScaleQualifiedDouble(0); } }

    public ISmuDirectSamplingCommonOperator PresetArming(SmuDirectSamplingTriggerOperator trigger) { return this; }

    public ISmuDirectSamplingCommonOperator Charge(SmuDirectSamplingEnumeration enumeration) { return this; }

    /// <summary>
    /// Resume and Suspend change nothing, so they need not be paired.
    /// </summary>
    public ISmuDirectSamplingCommonOperator Resume() { return this; }

    public ISmuDirectSamplingCommonOperator Suspend() { return this; }

    public ISmuDirectSamplingCommonOperator Sync() { return this; }

    public ISmuDirectSamplingCommonOperator Index() { return this; }

    public ISmuDirectSamplingCommonOperator Unindex() { return this; }
  }
}
