using System.Collections.Generic;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A set of channels to trigger together.
  /// </summary>
  public class ChannelCollection : List<Channel>
  {
    public ChannelCollection() { }

    public ChannelCollection(Channel[] channels) : base(channels) { }
  }
}
