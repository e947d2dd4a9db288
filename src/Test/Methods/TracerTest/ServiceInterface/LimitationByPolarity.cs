namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The output polarity a channel may take.
  /// </summary>
  public enum LimitationByPolarity
  {
    NotLimited,
    Positive,
    Negative
  }
}
