namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Acts for a change of the sweep mode.
  /// </summary>
  public interface ISmuSweepModeSurrogate
  {
    void ActForSweepModeChange();
  }
}
