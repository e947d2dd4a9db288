namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// An SMU channel: the frame (control unit) it is installed in and its slot there. The slot number is the
  /// channel number that SCPI commands sent to that frame carry.
  /// </summary>
  public class Channel
  {
    public static readonly Channel Null = new Channel(0, 0);

    public Channel(int frameIndex, int slotNumber)
    {
      FrameIndex = frameIndex;
      SlotNumber = slotNumber;
    }

    public int FrameIndex { get; private set; }

    public int SlotNumber { get; private set; }

    public override bool Equals(object obj)
    {
      Channel x = obj as Channel;
      return x != null && x.FrameIndex == FrameIndex && x.SlotNumber == SlotNumber;
    }

    public override int GetHashCode()
    {
      return FrameIndex * 100 + SlotNumber;
    }

    public override string ToString()
    {
      return FrameIndex + ":" + SlotNumber;
    }
  }
}
