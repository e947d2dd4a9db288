namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The names of a channel's voltage and current data.
  /// </summary>
  public interface ISmuDataName
  {
    string VName { get; }
    string IName { get; }
  }
}
