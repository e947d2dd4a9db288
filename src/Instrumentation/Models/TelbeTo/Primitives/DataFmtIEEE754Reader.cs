namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// Reads the measured values of the given decoders: for each, the IEEE 754 block of its channel and quantity
  /// from the control unit of the channel's frame.
  /// </summary>
  public class DataFmtIEEE754Reader
  {
    public delegate bool IsAbortedDelegate();

    private readonly IControlUnitIO[] units;
    private readonly ChannelDataDecoder[] decoders;

    /// <summary>
    /// Every caller passes the same units twice; the reader queries the first array.
    /// </summary>
    public DataFmtIEEE754Reader(IControlUnitIO[] units, IControlUnitIO[] units2, ChannelDataDecoder[] decoders)
    {
      this.units = units;
      this.decoders = decoders;
    }

    /// <summary>
    /// Polled before each block; null never aborts.
    /// </summary>
    public IsAbortedDelegate IsAborted { get; set; }

    /// <summary>
    /// The values of each decoder, in the decoders' order; null when IsAborted reported an abort before all were read.
    /// A block that does not come within the timeout throws the bus TimeoutException.
    /// </summary>
    public double[][] Read(int timeoutMs)
    {
      double[][] values = new double[decoders.Length][];
      for (int i = 0; i < decoders.Length; i++)
      {
        if (IsAborted != null && IsAborted()) return null;
        Intrinsics.FetcArrQ query = new Intrinsics.FetcArrQ(decoders[i].Quantity) { Channel = decoders[i].Channel };
        values[i] = units[query.Channel.FrameIndex].QueryAsDoubles(query, timeoutMs);
      }
      return values;
    }
  }
}
