namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// An X, Y pair; two pairs are equal when their coordinates are.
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

    public override bool Equals(object obj)
    {
      Sample<TX, TY> x = obj as Sample<TX, TY>;
      return x != null && Equals(x.X, X) && Equals(x.Y, Y);
    }

    public override int GetHashCode()
    {
      return (X == null ? 0 : X.GetHashCode()) ^ (Y == null ? 0 : Y.GetHashCode());
    }
  }
}
