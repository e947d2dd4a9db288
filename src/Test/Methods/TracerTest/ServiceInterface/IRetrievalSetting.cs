namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// What a triggered step will deliver: SampleCount samples in SampleDivision sweep legs, for secondary step
  /// StepIndex of StepCount, in the scope Scoping. Not Traceable when the settings changed since the last step,
  /// so the step traces taken before no longer match.
  /// </summary>
  public interface IRetrievalSetting
  {
    int SampleCount { get; }

    int SampleDivision { get; }

    /// <summary>
    /// The number of interlace passes: the stride of one pass's samples in the step's trace.
    /// </summary>
    int SampleIndexGain { get; }

    int StepIndex { get; }

    int StepCount { get; }

    Range<double, double> Scoping { get; }

    bool Traceable { get; }
  }
}
