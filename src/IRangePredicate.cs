using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Widens a range for the data a key names and sets its units; true when the key was claimed.
  /// </summary>
  public interface IRangePredicate<TKey, TX, TY>
  {
    bool Predicate(TKey key, ref Range<TX, TY> range, ref Sample<PhysicalUnit, PhysicalUnit> unit);
  }
}
