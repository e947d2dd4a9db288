using System.Linq;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Starts, fires and aborts the armed runs of the channels over the frames' control units.
  /// </summary>
  public class InternalTrigger
  {
    public InternalTrigger(ISetupContext context)
    {
      Context = context;
    }

    protected ISetupContext Context { get; private set; }

    /// <summary>
    /// Starts the step's run of the bias and monitor channels: one :INIT with its channels to each frame that has some.
    /// </summary>
    public void Trigger(bool first, ChannelCollection bias, ChannelCollection monitor)
    {
      foreach (IGrouping<int, Channel> frame in bias.Concat(monitor).Distinct().GroupBy(x => x.FrameIndex))
      {
        Context.Cuios[frame.Key].Write(new Init(frame.Select(x => x.SlotNumber).ToArray()));
      }
    }

    /// <summary>
    /// Pulses the DIO pin 1 of frame 0, the trigger line that channels armed from the DIO pin 2 wait for.
    /// </summary>
    public void AssertDioTrigger()
    {
      Context.Cuios[0].Write(new SourDigData(1));
      Context.Cuios[0].Write(new SourDigData(0));
    }

    public void Abort()
    {
      foreach (IControlUnitIO x in Context.Cuios) x.Write(new Abor());
    }

    /// <summary>
    /// Lights the high-voltage lamp while any port is at high voltage.
    /// </summary>
    protected void UpdateHighVoltageLamp()
    {
      Context.HighVoltageLamp = Context.HighVoltagePorts.Values.Contains(true);
    }
  }
}
