using System;

namespace Agilent.B1500.Instrumentation.Bus.ServiceInterface
{
  /// <summary>
  /// No reply came from the control unit within the timeout.
  /// </summary>
  public class TimeoutException : Exception
  {
    public TimeoutException(string message) : base(message) { }
  }
}
