using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The output port of a channel, as the high-voltage status is kept for it.
  /// </summary>
  public class ChannelUnitPort
  {
    public ChannelUnitPort(Channel channel)
    {
      Channel = channel;
    }

    public Channel Channel { get; private set; }

    public override bool Equals(object obj)
    {
      ChannelUnitPort x = obj as ChannelUnitPort;
      return x != null && x.Channel.Equals(Channel);
    }

    public override int GetHashCode()
    {
      return Channel.GetHashCode();
    }
  }
}
