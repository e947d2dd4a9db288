namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// One point of a trace.
  /// </summary>
  public class ExtendedSample<T>
  {
    public ExtendedSample(T x, T y)
    {
      X = x;
      Y = y;
    }

    public T X { get; private set; }

    public T Y { get; private set; }
  }
}
