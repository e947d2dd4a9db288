namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The output after a sweep: back to the sweep's start value, which is what the instrument does; no command is sent.
  /// </summary>
  public class StartValuePostSweepOutput
  {
  }
}
