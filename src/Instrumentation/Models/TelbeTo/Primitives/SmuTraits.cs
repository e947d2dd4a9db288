using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The ranges of the one SMU kind installed: voltage 0.2 V to 200 V, current 10 nA to 1 A by decades;
  /// each range reaches 1.05 times its nominal value with a resolution of a 20,000th of it.
  /// </summary>
  public class SmuTraits
  {
    private static readonly double[] VsNominals = { 0.2, 2, 20, 200 };
    private static readonly double[] IsNominals = { 1e-8, 1e-7, 1e-6, 1e-5, 1e-4, 1e-3, 1e-2, 1e-1, 1 };

    private readonly List<SmuVsRange> vsRanges = new List<SmuVsRange>();
    private readonly List<SmuIsRange> isRanges = new List<SmuIsRange>();

    public SmuTraits()
    {
      foreach (double x in VsNominals) vsRanges.Add(new SmuVsRange(x, 1.05 * x, x / 20000));
      foreach (double x in IsNominals) isRanges.Add(new SmuIsRange(x, 1.05 * x, x / 20000));
    }

    /// <summary>
    /// Auto ranging: the smallest range whose absolute maximum covers the value; throws when none does.
    /// </summary>
    public SmuVsRange GetVsRange(SmuVsRanging ranging, double value)
    {
      return vsRanges.Find(x => Math.Abs(value) <= x.AbsMaxValue) ?? throw new ArgumentOutOfRangeException("value");
    }

    public SmuIsRange GetIsRange(SmuIsRanging ranging, double value)
    {
      return isRanges.Find(x => Math.Abs(value) <= x.AbsMaxValue) ?? throw new ArgumentOutOfRangeException("value");
    }
  }
}
