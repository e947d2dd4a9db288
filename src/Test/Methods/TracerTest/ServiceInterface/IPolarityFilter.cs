namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The output polarity a channel is limited to.
  /// </summary>
  public interface IPolarityFilter
  {
    LimitationByPolarity LimitationByPolarity { get; set; }
  }
}
