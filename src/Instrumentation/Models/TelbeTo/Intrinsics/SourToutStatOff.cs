namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>:SOUR&lt;n&gt;:TOUT:STAT OFF — the channel's source sends no trigger output.</summary>
  public class SourToutStatOff : ScpiCommand
  {
    public override string Text { get { return ":SOUR" + Suffix + ":TOUT:STAT OFF"; } }
  }
}
