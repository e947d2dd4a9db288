// Stand-in for the instrument, a device that cannot be had here: a simulated mainframe of SMU frames that
// executes the SCPI text it receives and measures its own device (a resistor to ground on every channel).
using System.Linq;

namespace TracerTest.Stubs
{
  /// <summary>
  /// A simulated mainframe: one Frame per control-unit bus connection. The frames share the DIO trigger line:
  /// the DIO pin 1 of a frame drives it, the DIO pin 2 of every frame receives it.
  /// </summary>
  public class Mainframe
  {
    public Mainframe(int frameCount)
    {
      Frames = Enumerable.Range(0, frameCount).Select(x => new Frame(this)).ToArray();
    }

    public Frame[] Frames { get; private set; }

    /// <summary>
    /// The resistor every channel drives to ground, in ohms.
    /// </summary>
    public double LoadResistance { get; set; } = 1000;

    /// <summary>
    /// The mains frequency the instrument runs on, in Hz, answered to :SYST:LFR?.
    /// </summary>
    public double LineFrequency { get; set; } = 50;

    internal void FireDioLine()
    {
      foreach (Frame x in Frames) x.ReceiveDioLine();
    }
  }
}
