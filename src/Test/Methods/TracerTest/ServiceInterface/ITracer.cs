using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// What a host runs a tracer through. Trace() runs one step and returns its trace; the host calls it until it
  /// returns the empty trace (CompactTrace.Empty), which ends the run, or until it throws, which ends it too.
  /// Completed is raised when a run has ended.
  /// </summary>
  public interface ITracer<TX, TY>
  {
    event EventHandler Completed;

    IArithmeticOperationSetting Arithmetics { get; }

    IScopeSetting<TX, TY> ScopeSetting { get; }

    IStopCondition<TX, TY> StopCondition { get; }

    /// <summary>
    /// What the step triggered last will deliver; blocks while a step runs.
    /// </summary>
    IRetrievalSetting RetrievalSetting { get; }

    /// <summary>
    /// The tracer's recorded, tracked and exposed traces.
    /// </summary>
    TraceTracking Tracking { get; }

    ITrace<TX, TY> Trace();

    /// <summary>
    /// Asks the run to stop: it ends with the empty trace after the step under way.
    /// </summary>
    void Abort();

    /// <summary>
    /// Loads the settings from the tracer's section under the reader.
    /// </summary>
    void ReadSetting(ISetReader reader);

    /// <summary>
    /// Saves the settings as a section under the writer.
    /// </summary>
    void WriteSetting(ISetWriter writer);

    /// <summary>
    /// Merges another tracking (another tracer's, say) into this tracer's.
    /// </summary>
    void SwitchTracking(TraceTracking tracking);

    /// <summary>
    /// Makes the track (a key with the samples of each step) the tracked one and the recorder's last.
    /// </summary>
    void TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track);
  }
}
