using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A copy, taken when a step is triggered, of what it will deliver; the sweeps move on before it is read:
  /// SampleCount samples in SampleDivision sweep legs, for secondary step StepIndex of StepCount, in the scope
  /// Scoping. Not Traceable when the settings changed since the last step, so the step traces taken before no
  /// longer match. RetrievalSetting(0) delivers nothing: the sweep is complete.
  /// </summary>
  public class RetrievalSetting : IRetrievalSetting
  {
    public RetrievalSetting(int sampleCount)
      : this(sampleCount, 1, 1, 0, sampleCount, 0, 0, 1, new Range<double, double>(), true)
    {
    }

    public RetrievalSetting(SmuPrimarySweepSetting primary, SmuSecondarySweepSetting secondary, Range<double, double> scoping, bool traceable)
      : this(primary.TotalSampleCount, primary.SampleDivision, primary.Interlacing.Count, primary.Interlacing.Index, primary.StepCount, primary.Duplex.Index, secondary.StepIndex, secondary.StepCount, scoping, traceable)
    {
    }

    private RetrievalSetting(int sampleCount, int sampleDivision, int sampleIndexGain, int sampleIndexOffset, int sweepStepCount, int duplexIndex, int stepIndex, int stepCount, Range<double, double> scoping, bool traceable)
    {
      SampleCount = sampleCount;
      SampleDivision = sampleDivision;
      SampleIndexGain = sampleIndexGain;
      SampleIndexOffset = sampleIndexOffset;
      SweepStepCount = sweepStepCount;
      DuplexIndex = duplexIndex;
      StepIndex = stepIndex;
      StepCount = stepCount;
      Scoping = scoping;
      Traceable = traceable;
    }

    public int SampleCount { get; private set; }

    public int SampleDivision { get; private set; }

    /// <summary>
    /// The number of interlace passes: the stride of one pass's samples in the step's trace.
    /// </summary>
    public int SampleIndexGain { get; private set; }

    /// <summary>
    /// The interlace pass of the step: where its first sample sits among the passes.
    /// </summary>
    public int SampleIndexOffset { get; private set; }

    /// <summary>
    /// The primary sweep's step count, as set (the first interlace pass measures all of them).
    /// </summary>
    public int SweepStepCount { get; private set; }

    /// <summary>
    /// 0, or 1 for the negative pass of a bipolar sweep.
    /// </summary>
    public int DuplexIndex { get; private set; }

    public int StepIndex { get; private set; }

    public int StepCount { get; private set; }

    public Range<double, double> Scoping { get; private set; }

    public bool Traceable { get; private set; }
  }
}
