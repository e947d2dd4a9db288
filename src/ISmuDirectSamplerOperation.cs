namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// A direct sampler's work in a run: Preset places the record (from offset s after the step's trigger, the
  /// window from delay for duration, all in s), Flush tells whether data is pending, Feed reads it into the buffer.
  /// </summary>
  public interface ISmuDirectSamplerOperation
  {
    void Preset(double offset, double delay, double duration);
    bool Flush();
    void Feed();
  }
}
