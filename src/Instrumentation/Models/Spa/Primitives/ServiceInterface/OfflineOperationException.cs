using System;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface
{
  /// <summary>
  /// An operation needs the instrument, but no instrument is connected.
  /// </summary>
  public class OfflineOperationException : InvalidOperationException
  {
    public OfflineOperationException() : base("No instrument is connected.") { }
  }
}
