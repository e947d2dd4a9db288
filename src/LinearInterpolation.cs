using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Points of an even division of a span.
  /// </summary>
  public static class LinearInterpolation
  {
    /// <summary>
    /// The point i of n from minimum to maximum: minimum + (maximum − minimum)·i/n.
    /// </summary>
    public static double Interpolate(double i, double minimum, double maximum, double n)
    {
      return minimum + (maximum - minimum) * i / n;
    }

    /// <summary>
    /// The whole steps in the span (1 ms in 2 µs steps: 500); a quotient a rounding error short of a whole
    /// number counts as that number.
    /// </summary>
    public static int Divide(double span, double step)
    {
      return (int)Math.Floor(span / step + 1e-9);
    }
  }
}
