using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The hold time before a sweep.
  /// </summary>
  public interface ISweepTiming
  {
    IQualifiedDouble HoldTime { get; }
  }
}
