using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The I/O of one frame's control unit. With no bus connected it is offline: AssertOnline throws
  /// OfflineOperationException and the other calls pass without effect.
  /// </summary>
  public interface IControlUnitIO : ICommandWriter
  {
    double LineFrequency { get; }

    void AssertOnline();

    IDisposable LockContext();

    void ClearBuffer();

    string QueryAsString(ICommand query, int timeoutMs);

    /// <summary>
    /// Sends the query and reads the IEEE 754 binary block it answers.
    /// </summary>
    double[] QueryAsDoubles(ICommand query, int timeoutMs);
  }
}
