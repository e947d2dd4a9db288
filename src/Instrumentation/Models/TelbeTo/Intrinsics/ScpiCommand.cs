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

    /// <summary>
    /// The text of a channel-addressed command: Render(":SOUR:VOLT:STAR", "1.5") on slot 2 is ":SOUR2:VOLT:STAR 1.5".
    /// </summary>
    protected string Render(string header, string parameter)
    {
      int i = header.IndexOf(':', 1);
      return header.Substring(0, i) + Suffix + header.Substring(i) + " " + parameter;
    }

    protected string Render(string header, double value)
    {
      return Render(header, Format(value));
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
