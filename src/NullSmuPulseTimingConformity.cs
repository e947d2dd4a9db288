namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Pulse timing that needs no conforming.
  /// </summary>
  public class NullSmuPulseTimingConformity : ISmuPulseTimingConformable
  {
    public void ConformToConstraints()
    {
    }
  }
}
