namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>:SENS&lt;n&gt;:TOUT:STAT OFF — the channel's measurement sends no trigger output.</summary>
  public class SensToutStatOff : ScpiCommand
  {
    public override string Text { get { return ":SENS" + Suffix + ":TOUT:STAT OFF"; } }
  }
}
