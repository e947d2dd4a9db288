namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The samples a direct sampler has taken.
  /// </summary>
  public interface ISmuDirectSamplerBuffer<TX, TY>
  {
  }
}
