namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Fetches what a direct sampler took: Flush tells whether data is pending, Feed reads it into the buffer.
  /// </summary>
  public interface ISmuDirectSamplerOperation
  {
    bool Flush();
    void Feed();
  }
}
