using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Text;
using System.Threading;
using Agilent.B1500.Instrumentation.Bus.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The I/O of one frame's control unit over its bus. With no bus (null) it is offline: AssertOnline throws,
  /// writes and clears pass without effect, *OPC? and :SYST:ERR? get the replies of an idle instrument and
  /// data queries an empty block.
  /// </summary>
  public class ControlUnitIO : IControlUnitIO
  {
    private const int LineFrequencyQueryTimeoutMs = 10000;

    private readonly IBus bus;
    private readonly object context = new object();

    public ControlUnitIO(IBus bus)
    {
      this.bus = bus;
    }

    /// <summary>
    /// The instrument's power-line frequency in Hz (:SYST:LFR?); offline, with no instrument to ask, 50 Hz.
    /// </summary>
    public double LineFrequency
    {
      get { return bus == null ? 50 : double.Parse(QueryAsString(new SystLfrQ(), LineFrequencyQueryTimeoutMs), CultureInfo.InvariantCulture); }
    }

    public void AssertOnline()
    {
      if (bus == null) throw new OfflineOperationException();
    }

    public IDisposable LockContext()
    {
      Monitor.Enter(context);
      return new ContextLock(context);
    }

    public void ClearBuffer()
    {
      if (bus != null) bus.Clear();
    }

    public void Write(ICommand command)
    {
      if (bus != null) bus.WriteLine(command.Text);
    }

    public string QueryAsString(ICommand query, int timeoutMs)
    {
      if (bus == null) return query is OpcQ ? "1" : query is SystErrQ ? "0,\"No error\"" : null;
      bus.WriteLine(query.Text);
      return bus.ReadLine(timeoutMs);
    }

    /// <summary>
    /// Reads the block #&lt;n&gt;&lt;len&gt;&lt;bytes&gt; of big-endian doubles the query answers.
    /// </summary>
    public double[] QueryAsDoubles(ICommand query, int timeoutMs)
    {
      if (bus == null) return new double[0];
      bus.WriteLine(query.Text);
      byte[] block = bus.ReadBlock(timeoutMs);
      int digits = block[1] - '0';
      int length = int.Parse(Encoding.ASCII.GetString(block, 2, digits), CultureInfo.InvariantCulture);
      double[] values = new double[length / 8];
      for (int i = 0; i < values.Length; i++)
      {
        values[i] = BinaryPrimitives.ReadDoubleBigEndian(new ReadOnlySpan<byte>(block, 2 + digits + 8 * i, 8));
      }
      return values;
    }

    private class ContextLock : IDisposable
    {
      private readonly object context;

      public ContextLock(object context)
      {
        this.context = context;
      }

      public void Dispose()
      {
        Monitor.Exit(context);
      }
    }
  }
}
