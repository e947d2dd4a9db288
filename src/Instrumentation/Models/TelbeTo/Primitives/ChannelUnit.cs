/*
 * Pairs an SMU descriptor with the channel the unit occupies. Both are set once in the constructor
 * and only read afterwards, and Smu builds on this pairing.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// A unit installed in a frame's slot.
  /// </summary>
  public class ChannelUnit
  {
    public ChannelUnit(SmuDescriptor descriptor, Channel channel)
    {
      Descriptor = descriptor;
      Channel = channel;
    }

    /// <summary>
    /// May be a virtual descriptor (IsVirtual), which names no unit.
    /// </summary>
    public SmuDescriptor Descriptor { get; private set; }

    public Channel Channel { get; private set; }
  }
}
