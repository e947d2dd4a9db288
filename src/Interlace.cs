namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Where the samples of a retrieval go in its step's InterlacedList. n interlace passes of a sweep of S steps
  /// fill n × (S − 1) + 1 positions per sweep direction: pass k measures positions k, k + n, …; a double sweep's
  /// return leg follows, mirrored, and a bipolar sweep's negative pass follows its positive one.
  /// </summary>
  public static class Interlace
  {
    /// <summary>
    /// The positions one sweep direction takes over all passes.
    /// </summary>
    public static int PredicateCompleteAlignment(RetrievalSetting retrieval)
    {
      return retrieval.SampleIndexGain * (retrieval.SweepStepCount - 1) + 1;
    }

    /// <summary>
    /// The position of the pass's first sample in its direction: k going forward; (n − k) mod n on the return leg,
    /// which runs from the stop back to the start. A bipolar sweep's negative pass is put after all legs of the
    /// positive one.
    /// </summary>
    public static int PredicateDirectionalOffset(bool forward, RetrievalSetting retrieval)
    {
      int n = retrieval.SampleIndexGain, k = retrieval.SampleIndexOffset;
      return retrieval.DuplexIndex * retrieval.SampleDivision * PredicateCompleteAlignment(retrieval) + (forward ? k : (n - k) % n);
    }
  }
}
