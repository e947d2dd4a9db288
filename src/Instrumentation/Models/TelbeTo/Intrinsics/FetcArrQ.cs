namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :FETC:ARR:VOLT? (@n) or :FETC:ARR:CURR? (@n) — the channel's measured values of the last run, as an IEEE 754 block.
  /// </summary>
  public class FetcArrQ : ScpiCommand
  {
    public FetcArrQ(string quantity) { Quantity = quantity; }

    /// <summary>VOLT or CURR.</summary>
    public string Quantity { get; private set; }

    public override string Text { get { return ":FETC:ARR:" + Quantity + "? (@" + Suffix + ")"; } }
  }
}
