namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Widens an axis range so it covers what the channel's voltage or current can reach.
  /// </summary>
  public interface ISmuOperationRangePredicate
  {
    void PredicateVRange(ref double minimum, ref double maximum);
    void PredicateIRange(ref double minimum, ref double maximum);
  }
}
