/*
 * Adds the unit's traits to the descriptor-and-channel pairing and makes the decoders for its
 * measured voltage and current. Each decoder carries this SMU's channel, which
 * DataFmtIEEE754Reader uses to pick the frame to query.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// An installed SMU: its channel and its traits.
  /// </summary>
  public class Smu : ChannelUnit
  {
    public Smu(SmuDescriptor descriptor, Channel channel, SmuTraits traits) : base(descriptor, channel)
    {
      Traits = traits;
    }

    public SmuTraits Traits { get; private set; }

    /// <summary>
    /// Quantity VOLT; the datum is passed through unchanged, and the current decoder below differs
    /// only in CURR.
    /// </summary>
    public ChannelDataDecoder CreateVmDataDecoder(DatumDescriptor datum)
    {
      return new ChannelDataDecoder(Channel, ChannelDataDecoder.Voltage, datum);
    }

    public ChannelDataDecoder CreateImDataDecoder(DatumDescriptor datum)
    {
      return new ChannelDataDecoder(Channel, ChannelDataDecoder.Current, datum);
    }
  }
}
