using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  using TraceTrack = KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>;

  /// <summary>
  /// Records the step traces as they come: LastTrack is the set as of the last step read, or the track the
  /// host turned to.
  /// </summary>
  public class TraceRecorder : TraceKeeper
  {
    public TraceTrack LastTrack { get { return Kept; } }

    public void Record(TraceTrackKey key, SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces)
    {
      Keep(key, traces);
    }

    public void SetLastTrack(TraceTrack track)
    {
      Kept = track;
    }

    public void Merge(TraceRecorder recorder)
    {
      Kept = recorder.Kept;
    }
  }
}
