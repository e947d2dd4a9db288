namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// An X, Y pair.
  /// </summary>
  public class Sample<TX, TY>
  {
    public Sample(TX x, TY y)
    {
      X = x;
      Y = y;
    }

    public TX X { get; set; }
    public TY Y { get; set; }
  }
}
