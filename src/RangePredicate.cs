/*
 * Wraps a delegate as an IRangePredicate.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A range predicate made of a method.
  /// </summary>
  public class RangePredicate<TKey, TX, TY> : IRangePredicate<TKey, TX, TY>
  {
    public delegate bool Predication(TKey key, ref Range<TX, TY> range, ref Sample<PhysicalUnit, PhysicalUnit> unit);

    private readonly Predication predication;

    public RangePredicate(Predication predication)
    {
      this.predication = predication;
    }

    public bool Predicate(TKey key, ref Range<TX, TY> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
    {
      // Range and unit go by reference, so whatever the method writes into them reaches the
      // caller; its bool comes back unchanged.
      return predication(key, ref range, ref unit);
    }
  }
}
