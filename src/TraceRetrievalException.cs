using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A step's samples could not be read; the tracer ends the run.
  /// </summary>
  public class TraceRetrievalException : Exception
  {
  }
}
