namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// *OPC? — answered with 1 once every pending operation is complete.
  /// </summary>
  public class OpcQ : ScpiCommand
  {
    public override string Text { get { return "*OPC?"; } }
  }
}
