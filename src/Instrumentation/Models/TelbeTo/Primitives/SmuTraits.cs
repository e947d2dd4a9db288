using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The ranges of the one SMU kind installed: voltage 0.2 V to 200 V, current 10 nA to 1 A by decades;
  /// each range reaches 1.05 times its nominal value with a resolution of a 20,000th of it.
  /// Measure ranges are the source ranges; pulses use them too. The limits below are stated choices, not
  /// data-sheet figures.
  /// </summary>
  public class SmuTraits
  {
    private static readonly double[] VsNominals = { 0.2, 2, 20, 200 };
    private static readonly double[] IsNominals = { 1e-8, 1e-7, 1e-6, 1e-5, 1e-4, 1e-3, 1e-2, 1e-1, 1 };

    protected const double MaxDcPower = 2;        // W a DC level may deliver: max I at V = min(1.05 A, 2 W / |V|)
    protected const double MaxPulsedPower = 20;   // W a pulse peak may deliver, within the same absolute maxima
    private const double BipolarPulsedVs = 20;    // V: the largest magnitude of a pulse or sweep whose ends differ in sign
    private static readonly double[] TypicalVs = { 0, 0.1, 0.5, 1, 2, 5, 10, 20, 50, 100, 200 };  // V offered
    private static readonly double[] TypicalIs = { 0, 1e-6, 1e-5, 1e-4, 1e-3, 1e-2, 0.1, 1 };      // A offered
    private static readonly double[] TypicalWatts = { 0, 0.1, 1, 2 };                               // W offered

    private readonly List<SmuVsRange> vsRanges = new List<SmuVsRange>();
    private readonly List<SmuIsRange> isRanges = new List<SmuIsRange>();
    private readonly double power = MaxDcPower;

    public SmuTraits()
    {
      foreach (double x in VsNominals) vsRanges.Add(new SmuVsRange(x, 1.05 * x, x / 20000));
      foreach (double x in IsNominals) isRanges.Add(new SmuIsRange(x, 1.05 * x, x / 20000));
    }

    /// <summary>
    /// The ranges of inner, with GetMaxVsFor and GetMaxIsFor under another power limit.
    /// </summary>
    protected SmuTraits(SmuTraits inner, double power)
    {
      vsRanges = inner.vsRanges;
      isRanges = inner.isRanges;
      this.power = power;
    }

    public bool SupportingDirectSampling => true;

    public double MaxBipolarPulsedVs => BipolarPulsedVs;

    public SmuPulseTimingTraits PulseTiming => SmuPulseTimingTraits.VirtualSmu;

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

    public SmuIsRange GetPulsedIsRange(SmuIsRanging ranging, double value) => GetIsRange(ranging, value);

    /// <summary>
    /// The fixed measure range for a compliance: the range that covers it, sent by its nominal value.
    /// </summary>
    public SmuFixedRanging GetImFixedRanging(double compliance) => new SmuFixedRanging(GetIsRange(SmuIsRanging.IsAuto, compliance).NominalValue);

    public SmuFixedRanging GetVmFixedRanging(double compliance) => new SmuFixedRanging(GetVsRange(SmuVsRanging.VsAuto, compliance).NominalValue);

    /// <summary>
    /// The value with the resolution of the auto range that covers it.
    /// </summary>
    public IQualifiedDouble CreateAutoRangingVsValue(double value) => new QualifiedDouble(value, GetVsRange(SmuVsRanging.VsAuto, value).Resolution);

    public IQualifiedDouble CreateAutoRangingIsValue(double value) => new QualifiedDouble(value, GetIsRange(SmuIsRanging.IsAuto, value).Resolution);

    public IQualifiedDouble CreateAutoRangingPulsedIsValue(double value) => new QualifiedDouble(value, GetPulsedIsRange(SmuIsRanging.IsAuto, value).Resolution);

    /// <summary>
    /// The operating envelope: the largest voltage at a current and the largest current at a voltage.
    /// </summary>
    public double GetMaxVsFor(double current) => MaxVs(power, current);

    public double GetMaxIsFor(double voltage) => MaxIs(power, voltage);

    // A pulse peak and its compliance keep to the pulsed power; a pulse base is a DC level.
    public double GetMaxVPulsePeakForICompliance(double current) => MaxVs(MaxPulsedPower, current);

    public double GetMaxIComplianceForVPulsePeak(double voltage) => MaxIs(MaxPulsedPower, voltage);

    public double GetMaxIPulsePeakForVCompliance(double voltage) => GetMaxIComplianceForVPulsePeak(voltage);

    public double GetMaxVComplianceForIPulsePeak(double current) => GetMaxVPulsePeakForICompliance(current);

    public double GetMaxVPulseBaseForICompliance(double current) => MaxVs(MaxDcPower, current);

    public double GetMaxIComplianceForVPulseBase(double voltage) => MaxIs(MaxDcPower, voltage);

    public double GetMaxIPulseBaseForVCompliance(double voltage) => GetMaxIComplianceForVPulseBase(voltage);

    public double GetMaxVComplianceForIPulseBase(double current) => GetMaxVPulseBaseForICompliance(current);

    public double GetMaxVPulseBaseForVPulsePeak(double peak) => GetMaxVPulseBaseForICompliance(0);

    public double GetMaxIPulseBaseForIPulsePeak(double peak) => GetMaxIComplianceForVPulseBase(0);

    /// <summary>
    /// The pulse timing at a current compliance or peak: the unit's, whatever the current.
    /// </summary>
    public SmuPulseTimingTraits? GetPulseTimingForICompliance(double compliance) => PulseTiming;

    public SmuPulseTimingTraits? GetPulseTimingForIPulsePeak(double peak) => PulseTiming;

    public IQualifiedDouble[] GetTypicalVSources() => TypicalVs.Select(CreateAutoRangingVsValue).ToArray();

    public IQualifiedDouble[] GetTypicalVPulseBases() => GetTypicalVSources();

    public IQualifiedDouble[] GetTypicalVPulsePeaks() => GetTypicalVSources();

    public IQualifiedDouble[] GetTypicalVCompliances() => GetTypicalVSources().Skip(1).ToArray();

    public IQualifiedDouble[] GetTypicalPulsedVCompliances() => GetTypicalVCompliances();

    public IQualifiedDouble[] GetTypicalISources() => TypicalIs.Select(CreateAutoRangingIsValue).ToArray();

    public IQualifiedDouble[] GetTypicalIPulseBases() => GetTypicalISources();

    public IQualifiedDouble[] GetTypicalIPulsePeaks() => GetTypicalISources();

    public IQualifiedDouble[] GetTypicalICompliances() => GetTypicalISources().Skip(1).ToArray();

    public IQualifiedDouble[] GetTypicalPulsedICompliances() => GetTypicalICompliances();

    public IQualifiedDouble[] GetTypicalPowerCompliances() => TypicalWatts.Select(x => (IQualifiedDouble)new FullScaleQualifiedDouble(x)).ToArray();

    private double MaxVs(double watts, double current) => Math.Min(vsRanges.Last().AbsMaxValue, watts / Math.Abs(current));

    private double MaxIs(double watts, double voltage) => Math.Min(isRanges.Last().AbsMaxValue, watts / Math.Abs(voltage));
  }
}
