namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// What a triggered step will deliver; the host reads none of it (RetrievalSetting holds the figures).
  /// </summary>
  public interface IRetrievalSetting
  {
  }
}
