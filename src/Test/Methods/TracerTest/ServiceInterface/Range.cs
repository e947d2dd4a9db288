namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A rectangle of X, Y data from its minimum to its maximum corner; the default one is the point (0, 0).
  /// </summary>
  public class Range<TX, TY>
  {
    public Range() : this(new Sample<TX, TY>(default(TX), default(TY)), new Sample<TX, TY>(default(TX), default(TY))) { }

    public Range(Sample<TX, TY> minimum, Sample<TX, TY> maximum)
    {
      Minimum = minimum;
      Maximum = maximum;
    }

    public Sample<TX, TY> Minimum { get; private set; }

    public Sample<TX, TY> Maximum { get; private set; }
  }
}
