using System;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The shape of a sweep: linear or logarithmic spacing, run once (single locus) or there and back (double locus).
  /// The four modes are singletons; settings store a mode as its Code.
  /// </summary>
  public abstract class SweepMode
  {
    public const int SingleLocus = 1;
    public const int DoubleLocus = 2;

    public static readonly SweepMode LinearSingle = new LinearSweepMode(1, SingleLocus);
    public static readonly SweepMode LogSingle = new LogSweepMode(2, SingleLocus);
    public static readonly SweepMode LinearDouble = new LinearDoubleSweepMode(3);
    public static readonly SweepMode LogDouble = new LogDoubleSweepMode(4);

    private readonly int code;
    private readonly int locus;

    protected SweepMode(int code, int locus)
    {
      this.code = code;
      this.locus = locus;
    }

    public int Code { get { return code; } }

    public int Locus { get { return locus; } }

    public static SweepMode Decode(int code)
    {
      foreach (SweepMode x in new[] { LinearSingle, LogSingle, LinearDouble, LogDouble })
      {
        if (x.code == code) return x;
      }
      throw new ArgumentException();
    }
  }
}
