namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Re-fits the pulse period and aperture after a channel changed its pulse.
  /// </summary>
  public interface ISmuPulseTimingConformable
  {
    void ConformToConstraints();
  }
}
