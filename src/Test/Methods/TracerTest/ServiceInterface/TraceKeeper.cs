using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  using TraceTrack = KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]>;

  /// <summary>
  /// Keeps one track: the key of a retrieval with the samples of each secondary step in step order (none at
  /// first). The tracer sets it while the host reads it, so it is locked.
  /// </summary>
  public abstract class TraceKeeper
  {
    private readonly object sync = new object();

    private TraceTrack track = new TraceTrack(TraceTrackKey.Empty, new ExtendedSample<IQualifiedDouble>[0][]);

    protected TraceTrack Kept
    {
      get { lock (sync) return track; }
      set { lock (sync) track = value; }
    }

    protected void Keep(TraceTrackKey key, SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces)
    {
      Kept = new TraceTrack(key, traces.Values.Select(x => x.Values.ToArray()).ToArray());
    }
  }
}
