using System.Globalization;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// A fixed measure range, named by and sent as its upper boundary: the nominal value of the range.
  /// </summary>
  public class SmuFixedRanging : Descriptor
  {
    public SmuFixedRanging(double boundaryValue) : base(boundaryValue.ToString("R", CultureInfo.InvariantCulture))
    {
      BoundaryValue = boundaryValue;
    }

    public double BoundaryValue { get; private set; }
  }
}
