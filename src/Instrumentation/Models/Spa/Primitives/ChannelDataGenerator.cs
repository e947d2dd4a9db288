namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives
{
  /// <summary>
  /// Synthesises the data of a channel whose series is forced, not measured.
  /// </summary>
  public abstract class ChannelDataGenerator
  {
  }
}
