using System.Globalization;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// Base of the command classes: a command is a buffer of values that renders its own SCPI text.
  /// Two buffers are equal when they are of one class, address one channel and render the same text.
  /// </summary>
  public abstract class ScpiCommand : ICommand
  {
    private Channel channel = Channel.Null;

    public Channel Channel
    {
      get { return channel; }
      set { channel = value; }
    }

    public abstract string Text { get; }

    /// <summary>
    /// The channel suffix of a channel-addressed header: ":SOUR" becomes ":SOUR2" on slot 2.
    /// </summary>
    protected string Suffix { get { return channel.SlotNumber.ToString(CultureInfo.InvariantCulture); } }

    protected static string Format(double value)
    {
      return value.ToString("R", CultureInfo.InvariantCulture);
    }

    public ScpiCommand Copy()
    {
      return (ScpiCommand)MemberwiseClone();
    }

    public bool ContentEquals(ScpiCommand other)
    {
      return other != null && other.GetType() == GetType() && Equals(other.channel, channel) && other.Text == Text;
    }

    public override string ToString()
    {
      return Text;
    }
  }
}
