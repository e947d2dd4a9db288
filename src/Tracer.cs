using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Base of the tracers. The host runs one through ITracer; the derived tracer does each step in Trace() and
  /// brackets a run with EnterTracing, ExitTracing and NotifyCompletion. Lock order: the derived tracer's own
  /// step lock, then sync, then the control unit's context; no entry here holds sync across Trace().
  /// </summary>
  public abstract class Tracer : ITracer<double, double>
  {
    protected delegate ITrace<double, double> Tracing();

    protected delegate bool Retrieving(IExtendedSampleFinder<IQualifiedDouble> finder, out Range<double, double> scoping, out List<ExtendedSample<IQualifiedDouble>> samples, TraceTrackKey key);

    private const int ErrorQueryTimeoutMs = 10000;

    protected readonly ISetupContext context;

    protected readonly object sync = new object();

    protected readonly IControlUnitIO cuio;

    protected readonly ControlUnitIOCollection cuios;

    private volatile bool aborting;

    private bool errorAsserted;

    private bool running;

    protected Tracer(ISetupContext context)
    {
      this.context = context;
      this.cuio = context.Cuio;
      this.cuios = context.Cuios;
    }

    public event EventHandler Completed;

    IArithmeticOperationSetting ITracer<double, double>.Arithmetics { get { lock (sync) return Arithmetics; } }

    IScopeSetting<double, double> ITracer<double, double>.ScopeSetting { get { lock (sync) return ScopeSetting; } }

    IStopCondition<double, double> ITracer<double, double>.StopCondition { get { lock (sync) return StopCondition; } }

    // Not under sync: the getter waits for the step under way, which takes sync.
    IRetrievalSetting ITracer<double, double>.RetrievalSetting { get { return RetrievalSetting; } }

    TraceTracking ITracer<double, double>.Tracking { get { lock (sync) return new TraceTracking(Recorder, Tracker, Exposure); } }

    ITrace<double, double> ITracer<double, double>.Trace()
    {
      try
      {
        return Trace();
      }
      catch
      {
        // The derived tracer skips its exit on this path; the run is over all the same.
        if (running)
        {
          ExitTracing();
          NotifyCompletion();
        }
        throw;
      }
    }

    void ITracer<double, double>.Abort()
    {
      aborting = true;
    }

    void ITracer<double, double>.ReadSetting(ISetReader reader)
    {
      lock (sync) ReadSetting(reader);
    }

    void ITracer<double, double>.WriteSetting(ISetWriter writer)
    {
      lock (sync) WriteSetting(writer);
    }

    void ITracer<double, double>.SwitchTracking(TraceTracking tracking)
    {
      lock (sync) SwitchTracking(tracking);
    }

    void ITracer<double, double>.TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track)
    {
      lock (sync) TrackOn(track);
    }

    protected abstract IArithmeticOperationSetting Arithmetics { get; }

    protected abstract IScopeSetting<double, double> ScopeSetting { get; }

    protected abstract IStopCondition<double, double> StopCondition { get; }

    protected abstract TraceRecorder Recorder { get; }

    protected abstract TraceTracker Tracker { get; }

    protected abstract TraceExposure Exposure { get; }

    protected abstract IRetrievalSetting RetrievalSetting { get; }

    protected ScopeSettingXfer ScopeSettingXferring { get; } = new ScopeSettingXfer();

    protected DirectSamplingXfer DirectSamplingXferring { get; } = new DirectSamplingXfer();

    protected bool Aborting { get { return aborting; } }

    /// <summary>
    /// True once a control unit reported an error not in GetErrorMask() since the run began. Until then each
    /// read takes the errors queued in every unit.
    /// </summary>
    protected bool ErrorAsserted { get { return errorAsserted || (errorAsserted = DrainErrors()); } }

    /// <summary>
    /// One step of the run: its trace, or the empty trace once the run has ended.
    /// </summary>
    protected abstract ITrace<double, double> Trace();

    protected abstract ErrorCode[] GetErrorMask();

    protected abstract void ReadSetting(ISetReader reader);

    protected abstract void WriteSetting(ISetWriter writer);

    protected abstract void SwitchTracking(TraceTracking tracking);

    protected abstract void TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track);

    /// <summary>
    /// Begins a run: the abort and the error of the last run are cleared, and so are the errors still queued from
    /// before, which are not this run's.
    /// </summary>
    protected void EnterTracing()
    {
      aborting = false;
      DrainErrors();
      errorAsserted = false;
      running = true;
    }

    protected void ExitTracing()
    {
      running = false;
    }

    protected void NotifyCompletion()
    {
      EventHandler completed = Completed;
      if (completed != null) completed(this, EventArgs.Empty);
    }

    /// <summary>
    /// A new finder for a step: it finds a sample in the stop range as the stop condition stands now.
    /// </summary>
    protected IExtendedSampleFinder<IQualifiedDouble> PredicateAbnormality()
    {
      return new StopRangeFinder(StopCondition);
    }

    protected static Sample<double, double>[] CreateSampleArray(IEnumerable<ExtendedSample<IQualifiedDouble>> values)
    {
      return values.Select(x => new Sample<double, double>(x.X.Value, x.Y.Value)).ToArray();
    }

    /// <summary>
    /// Queries every unit's error queue until it reports no error; true when an error not masked came.
    /// </summary>
    private bool DrainErrors()
    {
      bool asserted = false;
      ErrorCode[] mask = GetErrorMask();
      foreach (IControlUnitIO x in cuios)
      {
        ErrorCode code;
        do
        {
          code = ErrorCode.Parse(x.QueryAsString(new SystErrQ(), ErrorQueryTimeoutMs));
          asserted |= Array.IndexOf(mask, code) < 0;
        }
        while (code.Code != 0);
      }
      return asserted;
    }
  }
}
