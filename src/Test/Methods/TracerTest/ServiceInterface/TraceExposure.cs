namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// What of the traces is shown. The tracer keeps nothing of it, so merging has nothing to take.
  /// </summary>
  public class TraceExposure
  {
    public void Merge(TraceExposure exposure)
    {
    }
  }
}
