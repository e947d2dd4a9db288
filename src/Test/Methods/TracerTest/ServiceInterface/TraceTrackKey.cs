namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The identity of one retrieval of a trace step; Empty stands for none.
  /// </summary>
  public class TraceTrackKey
  {
    public static readonly TraceTrackKey Empty = new TraceTrackKey();
  }
}
