namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The range of data at which a trace stops; a range whose minimum equals its maximum is none.
  /// </summary>
  public interface IStopCondition<TX, TY>
  {
    bool IsNull { get; }
    Range<TX, TY> StopRange { get; set; }
    void Nullify();
  }
}
