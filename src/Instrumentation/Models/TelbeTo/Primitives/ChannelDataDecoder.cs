using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// Decodes one measured quantity (voltage or current) of one channel into a datum.
  /// </summary>
  public class ChannelDataDecoder
  {
    public const string Voltage = "VOLT";
    public const string Current = "CURR";

    public ChannelDataDecoder(Channel channel, string quantity, DatumDescriptor datum)
    {
      Channel = channel;
      Quantity = quantity;
      Datum = datum;
    }

    public Channel Channel { get; private set; }

    /// <summary>
    /// VOLT or CURR, as the fetch command names it.
    /// </summary>
    public string Quantity { get; private set; }

    public DatumDescriptor Datum { get; private set; }
  }
}
