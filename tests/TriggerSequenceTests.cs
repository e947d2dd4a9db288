/*
 * Checks the commands IvTracerInternalTrigger writes to a two-frame stub instrument for given
 * channel sets. Channels on one frame arm from the internal trigger. Channels split across frames
 * arm from the EXT2 digital line. An empty first set sends nothing.
 */
using System.Linq;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using TracerTest.Stubs;
using Xunit;

namespace TracerTest.Tests
{
  public class TriggerSequenceTests
  {
    /// <summary>
    /// Two frames, indices 0 and 1, let a test keep channels on one frame or split them across
    /// both.
    /// </summary>
    private readonly Mainframe instrument = new Mainframe(2);
    private readonly SetupContext context;
    private readonly IvTracerInternalTrigger trigger;

    public TriggerSequenceTests()
    {
      // One ControlUnitIO per stub frame and an empty Smu array, so every command lands in the
      // frames' recorded lines.
      context = new SetupContext(instrument.Frames.Select(x => new ControlUnitIO(x)), new Smu[0]);
      trigger = new IvTracerInternalTrigger(context);
    }

    private static ChannelCollection Channels(params Channel[] channels)
    {
      return new ChannelCollection(channels);
    }

    [Fact]
    public void ChannelsOnOneFrameArmFromTheInternalTrigger()
    {
      trigger.ApplyTriggerSequence(Channels(new Channel(1, 2)), Channels(new Channel(1, 2), new Channel(1, 1)));
      Frame frame = instrument.Frames[1];
      Assert.Equal(new[] { "AINT", "TIM", "OFF" }, new[] { ":ARM:TRAN:SOUR", ":TRIG:TRAN:SOUR", ":SOUR:TOUT:STAT" }.Select(x => frame.Setting(2, x)));
      Assert.Equal(new[] { "AINT", "TIM", "OFF" }, new[] { ":ARM:ACQ:SOUR", ":TRIG:ACQ:SOUR", ":SENS:TOUT:STAT" }.Select(x => frame.Setting(1, x)));
      // Frame 0 holds no channel in either set, so it must receive no lines at all.
      Assert.Empty(instrument.Frames[0].Lines);
      Assert.DoesNotContain(frame.Lines, x => x.StartsWith(":SOUR:DIG"));
    }

    [Fact]
    public void ChannelsOverTwoFramesArmFromTheDioLine()
    {
      // The first set sits on frame 0 and the second on frame 1, so the frames must be linked over
      // digital lines.
      trigger.ApplyTriggerSequence(Channels(new Channel(0, 2)), Channels(new Channel(1, 1)));
      Assert.Equal("EXT2", instrument.Frames[0].Setting(2, ":ARM:TRAN:SOUR"));
      Assert.Equal("EXT2", instrument.Frames[1].Setting(1, ":ARM:ACQ:SOUR"));
      Assert.Equal("DIO", instrument.Frames[0].Setting(0, ":SOUR:DIG:EXT1:FUNC"));
      Assert.All(instrument.Frames, x => Assert.Equal("TINP", x.Setting(0, ":SOUR:DIG:EXT2:FUNC")));
      // Only frame 0 drives EXT1 as DIO, while both frames take EXT2 as trigger input.
      Assert.Null(instrument.Frames[1].Setting(0, ":SOUR:DIG:EXT1:FUNC"));
    }

    [Fact]
    public void AnEmptySetSendsNothing()
    {
      // An empty first set suppresses all output, even though the second set names a channel.
      trigger.ApplyTriggerSequence(Channels(), Channels(new Channel(0, 2)));
      Assert.All(instrument.Frames, x => Assert.Empty(x.Lines));
    }
  }
}
