namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The operations on the directly sampled waveforms, as the host edits them. An operation added under the ID
  /// of another replaces it; it is evaluated only while enabled.
  /// </summary>
  public interface IArithmeticOperationSetting
  {
    void Add(ArithmeticBinomialOperation operation);
    void Enable(string id, bool enabled);
  }
}
