/*
 * Produces a sweep setting through a single PredicateSweepSetting call.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuSweepPredicate
  {
    ISweepSetting PredicateSweepSetting();
  }
}
