using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  using TraceTrack = KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>;

  /// <summary>
  /// The tracked set, kept visible between runs: the step traces of the last run when it ended, or the track the
  /// host turned to.
  /// </summary>
  public class TraceTracker : TraceKeeper
  {
    public TraceTrack Tracked { get { return Kept; } }

    public void Track(TraceTrackKey key, SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces)
    {
      Keep(key, traces);
    }

    public void Track(TraceTrack track)
    {
      Kept = track;
    }

    public void Merge(TraceTracker tracker)
    {
      Kept = tracker.Kept;
    }
  }
}
