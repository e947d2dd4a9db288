using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The display scope: the data shown on X and Y, and their range and units, which follow the data.
  /// </summary>
  public interface IScopeSetting<TX, TY>
  {
    Sample<IDescriptor, IDescriptor> Datum { get; set; }

    Range<TX, TY> Range { get; }

    Sample<PhysicalUnit, PhysicalUnit> Unit { get; }
  }
}
