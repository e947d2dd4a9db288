namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A trace held in an array; Empty, with no samples, is the trace that ends a run.
  /// </summary>
  public class CompactTrace<TX, TY> : ITrace<TX, TY>
  {
    public static readonly CompactTrace<TX, TY> Empty = new CompactTrace<TX, TY>(0, new Range<TX, TY>(), new Sample<TX, TY>[0]);

    public CompactTrace(int stepIndex, Range<TX, TY> scoping, Sample<TX, TY>[] samples)
    {
      StepIndex = stepIndex;
      Scoping = scoping;
      Samples = samples;
    }

    public int StepIndex { get; private set; }

    public Range<TX, TY> Scoping { get; private set; }

    public Sample<TX, TY>[] Samples { get; private set; }
  }
}
