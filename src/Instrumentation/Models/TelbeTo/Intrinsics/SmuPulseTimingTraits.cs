using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The pulse timing limits of an SMU, in seconds: pulse delay, pulse width (duration), period and measurement delay.
  /// The one SMU kind shares the virtual SMU's values, which are stated choices (see VirtualSmu), not data-sheet figures.
  /// </summary>
  public struct SmuPulseTimingTraits
  {
    public static readonly SmuPulseTimingTraits VirtualSmu = new SmuPulseTimingTraits(
      // delay 0 to 1 s, default 0; width 50 µs to 1 s, default 1 ms; period 5 ms to 100000 s; all at 1 µs
      new TimeTraits(0, 1, 0, 1e-6, 0, 1e-4, 1e-3, 1e-2),
      new DurationTraits(5e-5, 1, 1e-3, 1e-6, 1e-4, 5e-4, 1e-3, 1e-2, 0.1),
      new PeriodTraits(5e-3, 100000, 5e-3, 1e-6, 5e-3, 1e-2, 0.1, 1));

    private SmuPulseTimingTraits(TimeTraits pulseDelay, DurationTraits duration, PeriodTraits period)
    {
      PulseDelay = pulseDelay;
      Duration = duration;
      Period = period;
      MeasurementDelay = new MeasurementDelayTraits();
    }

    public TimeTraits PulseDelay { get; }
    public DurationTraits Duration { get; }
    public PeriodTraits Period { get; }
    public MeasurementDelayTraits MeasurementDelay { get; }

    public IQualifiedDouble QualifyPulseDelay(double value) => PulseDelay.Qualify(value);

    public IQualifiedDouble QualifyDuration(double value) => Duration.Qualify(value);

    /// <summary>
    /// The shortest period that holds a pulse of that delay and width.
    /// </summary>
    public IQualifiedDouble GetMinPeriod(double delay, double width) => Period.Qualify(delay + width);

    /// <summary>
    /// The longest delay that lets a pulse of that width end within the period (negative when none does).
    /// </summary>
    public IQualifiedDouble GetMaxPulseDelay(double width, double period) => PulseDelay.Qualify(period - width);

    private static List<IQualifiedDouble> Qualified(double resolution, double[] values)
    {
      return values.Select(x => (IQualifiedDouble)new QualifiedDouble(x, resolution)).ToList();
    }

    /// <summary>
    /// A time setting's limits, default, resolution and the values offered for it.
    /// </summary>
    public class TimeTraits
    {
      public TimeTraits(double minValue, double maxValue, double defaultValue, double resolution, params double[] typicals)
      {
        MinValue = minValue;
        MaxValue = maxValue;
        DefaultValue = defaultValue;
        Resolution = resolution;
        TypicalValues = Qualified(resolution, typicals);
      }

      public double MinValue { get; }
      public double MaxValue { get; }
      public double DefaultValue { get; }
      public double Resolution { get; }
      public List<IQualifiedDouble> TypicalValues { get; }

      public IQualifiedDouble Qualify(double value) => new QualifiedDouble(Math.Round(value / Resolution) * Resolution, Resolution);
    }

    public class PeriodTraits : TimeTraits
    {
      public PeriodTraits(double minValue, double maxValue, double defaultValue, double resolution, params double[] typicals)
        : base(minValue, maxValue, defaultValue, resolution, typicals) { }
    }

    /// <summary>
    /// The pulse width limits. A pulse above HighPower watts (source times compliance) may last at most HighPowerWidth.
    /// </summary>
    public class DurationTraits : TimeTraits
    {
      private const double HighPower = 2;         // W: the unit's DC power limit (as SmuTraits states it)
      private const double HighPowerWidth = 1e-3; // s: the longest pulse above it (a stated choice)

      public DurationTraits(double minValue, double maxValue, double defaultValue, double resolution, params double[] typicals)
        : base(minValue, maxValue, defaultValue, resolution, typicals) { }

      public double GetMaxDurationForCurr(double absSource, double compliance) => GetMaxDurationForVolt(absSource, compliance);

      public double GetMaxDurationForVolt(double absSource, double compliance) =>
        Math.Abs(absSource * compliance) > HighPower ? HighPowerWidth : MaxValue;
    }

    /// <summary>
    /// The measurement delay: 1 µs resolution; a delay of 0 (or less) means automatic.
    /// </summary>
    public class MeasurementDelayTraits
    {
      public static readonly List<IQualifiedDouble> Typicals = Qualified(1e-6, new[] { 0, 1e-4, 1e-3, 1e-2 });

      public double Resolution => 1e-6;

      public IQualifiedDouble CreateAutoMeasurementDelay() => new QualifiedDouble(0, Resolution);
    }
  }
}
