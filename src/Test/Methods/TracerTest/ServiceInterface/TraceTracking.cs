namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A tracer's recorder, tracker and exposure together, as one tracer hands them to another.
  /// </summary>
  public class TraceTracking
  {
    public TraceTracking(TraceRecorder recorder, TraceTracker tracker, TraceExposure exposure)
    {
      Recorder = recorder;
      Tracker = tracker;
      Exposure = exposure;
    }

    public TraceRecorder Recorder { get; private set; }

    public TraceTracker Tracker { get; private set; }

    public TraceExposure Exposure { get; private set; }
  }
}
