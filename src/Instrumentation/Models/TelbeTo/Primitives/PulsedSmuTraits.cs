namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// A unit's traits in pulsed output: GetMaxVsFor and GetMaxIsFor keep to the pulsed power instead of the DC power.
  /// </summary>
  public class PulsedSmuTraits : SmuTraits
  {
    public PulsedSmuTraits(SmuTraits inner) : base(inner, MaxPulsedPower) { }
  }
}
