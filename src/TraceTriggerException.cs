using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// There is nothing to trigger (no channel configured); the tracer ends the run.
  /// </summary>
  public class TraceTriggerException : Exception
  {
  }
}
