/*
 * Voltage-source bias channel setting whose eight Command objects, kept in the WnxVParam struct,
 * all target the SMU channel. The source level lives in the imm and trig buffers, and the
 * compliance lives in comp's Protection. Writing either value clips it against Traits and then
 * clips the other to what the new one allows, so the value written last takes priority. Range
 * getters report only VsAuto or ImAuto, and range setters discard their input. CollectSetting
 * appends the base commands before these eight, and TestSettingStillness checks only their Cached
 * flags.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public class SmuVStepBiasChannelSetting : SmuVBiasChannelSetting
  {
    /// <summary>
    /// This is a struct field, so the member assignments below change the stored struct; through a
    /// property they would not compile.
    /// </summary>
    private WnxVParam wnxV;

    public SmuVStepBiasChannelSetting(ISetupContext context, Smu smu)
      : base(context, smu)
    {
      this.wnxV.outputMode = new Command<SourFuncModeVolt>();
      this.wnxV.shapeDC = new Command<SourFuncShapDC>();
      this.wnxV.modeFix = new Command<SourVoltModeFix>();
      this.wnxV.srcRanging = new Command<SourVoltRangAuto>();
      this.wnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
      this.wnxV.imm = new Command<SourVoltImm>();
      this.wnxV.trig = new Command<SourVoltTrig>();
      this.wnxV.comp = new Command<SensCurrProt>();
      
      // One chained assignment gives all eight commands the same channel; ConformToUnit repeats it
      // whenever the unit changes.
      this.wnxV.outputMode.Buffer.Channel =
        this.wnxV.shapeDC.Buffer.Channel =
        this.wnxV.modeFix.Buffer.Channel =
        this.wnxV.srcRanging.Buffer.Channel =
        this.wnxV.srcRangingLlim.Buffer.Channel =
        this.wnxV.imm.Buffer.Channel =
        this.wnxV.trig.Buffer.Channel =
        this.wnxV.comp.Buffer.Channel = smu.Channel;

      // Source starts at 0; from here on the SourceSetting setter keeps imm and trig equal.
      this.wnxV.imm.Buffer.Source = 0;
      this.wnxV.trig.Buffer.Source = 0;

      // Default compliance is 1e-4 and is then passed to the base SetImRange; this constructor
      // does no source or compliance clipping.
      this.wnxV.comp.Buffer.Protection = 1e-4;
      SetImRange(ComplianceSetting);
    }

    /// <summary>
    /// ThrowForNull runs as the base argument, so a null x throws ArgumentNullException first.
    /// Adopt runs only after all eight commands are bound to x's channel, and SetImRange is not
    /// called.
    /// </summary>
    public SmuVStepBiasChannelSetting(SmuVBiasChannelSetting x)
      : base(Typesafe.ThrowForNull(x))
    {
      this.wnxV.outputMode = new Command<SourFuncModeVolt>();
      this.wnxV.shapeDC = new Command<SourFuncShapDC>();
      this.wnxV.modeFix = new Command<SourVoltModeFix>();
      this.wnxV.srcRanging = new Command<SourVoltRangAuto>();
      this.wnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
      this.wnxV.imm = new Command<SourVoltImm>();
      this.wnxV.trig = new Command<SourVoltTrig>();
      this.wnxV.comp = new Command<SensCurrProt>();

      this.wnxV.outputMode.Buffer.Channel =
        this.wnxV.shapeDC.Buffer.Channel =
        this.wnxV.modeFix.Buffer.Channel =
        this.wnxV.srcRanging.Buffer.Channel =
        this.wnxV.srcRangingLlim.Buffer.Channel =
        this.wnxV.imm.Buffer.Channel =
        this.wnxV.trig.Buffer.Channel =
        this.wnxV.comp.Buffer.Channel = GetUnit(x).Channel;

      this.wnxV.imm.Buffer.Source = 0;
      this.wnxV.trig.Buffer.Source = 0;

      this.wnxV.comp.Buffer.Protection = 1e-4;

      Adopt(this, x);
    }

    /// <summary>
    /// Looks up the nominal voltage range for the current source value in Traits and lets Map
    /// adjust the caller's minimum and maximum.
    /// </summary>
    public override void PredicateVRange(ref double minimum, ref double maximum)
    {
      Map(SmuVsRangeNominalValueFinder.Find(this.Traits, SourceSetting), ref minimum, ref maximum);
    }

    public override void PredicateIRange(ref double minimum, ref double maximum)
    {
      Map(SmuIsRangeNominalValueFinder.Find(this.Traits, ComplianceSetting), ref minimum, ref maximum);
    }

    /// <summary>
    /// True only when all eight commands report Cached; the base implementation is not consulted.
    /// </summary>
    protected override bool TestSettingStillness()
    {
      return
        this.wnxV.outputMode.Cached &&
        this.wnxV.shapeDC.Cached &&
        this.wnxV.modeFix.Cached &&
        this.wnxV.srcRanging.Cached &&
        this.wnxV.srcRangingLlim.Cached &&
        this.wnxV.imm.Cached &&
        this.wnxV.trig.Cached &&
        this.wnxV.comp.Cached;
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
      base.CollectSetting(commands);

      commands.Add(this.wnxV.outputMode);
      commands.Add(this.wnxV.shapeDC);
      commands.Add(this.wnxV.modeFix);
      commands.Add(this.wnxV.srcRanging);
      commands.Add(this.wnxV.srcRangingLlim);
      commands.Add(this.wnxV.imm);
      commands.Add(this.wnxV.trig);
      commands.Add(this.wnxV.comp);
    }

    /// <summary>
    /// The base conforms first; then every command is retargeted to the new channel, the source is
    /// re-clipped against Traits, and the compliance is re-clipped to that source.
    /// </summary>
    protected override void ConformToUnit(Smu unit)
    {
      base.ConformToUnit(unit);

      this.wnxV.outputMode.Buffer.Channel =
        this.wnxV.shapeDC.Buffer.Channel =
        this.wnxV.modeFix.Buffer.Channel =
        this.wnxV.srcRanging.Buffer.Channel =
        this.wnxV.srcRangingLlim.Buffer.Channel =
        this.wnxV.imm.Buffer.Channel =
        this.wnxV.trig.Buffer.Channel =
        this.wnxV.comp.Buffer.Channel = unit.Channel;

      SetSourceInRange(SourceSetting);
      ConformComplianceToSource();
    }

    /// <summary>
    /// Output order is fixed at 1, and SetOutputOrder discards its value, so the reported order
    /// never changes.
    /// </summary>
    protected override int GetOutputOrder()
    {
      return 1;
    }

    protected override void SetOutputOrder(int value)
    {
    }

    // Autorng does not set up here.
    protected override IDescriptor GetSourceRange()
    {
      return SmuVsRanging.VsAuto;
    }

    protected override void SetSourceRange(IDescriptor value)
    {
    }

    protected override IDescriptorSet GetSourceRanges()
    {
      return CreateDescriptorSet(SmuVsRanging.VsAuto.Name);
    }

    protected override IQualifiedDouble GetSource()
    {
      return Traits.CreateAutoRangingVsValue(SourceSetting);
    }

    /// <summary>
    /// Clips the requested voltage, then re-clips the compliance to what Traits allows at that
    /// voltage.
    /// </summary>
    protected override void SetSource(IQualifiedDouble value)
    {
      SetSourceInRange(value.Value);
      ConformComplianceToSource();
    }

    protected override IQualifiedDouble[] GetSources()
    {
      return Traits.GetTypicalVSources();
    }

    // Not supported output in supplying constant voltage.
    protected override IDescriptor GetComplianceRange()
    {
      return SmuImRanging.ImAuto;
    }

    protected override void SetComplianceRange(IDescriptor value)
    {
    }

    protected override IDescriptorSet GetComplianceRanges()
    {
      return CreateDescriptorSet(SmuImRanging.ImAuto.Name);
    }

    protected override IQualifiedDouble GetCompliance()
    {
      return Traits.CreateAutoRangingIsValue(ComplianceSetting);
    }

    /// <summary>
    /// Mirror of SetSource: the compliance is clipped and its range refreshed, then the source is
    /// re-clipped to what that compliance allows.
    /// </summary>
    protected override void SetCompliance(IQualifiedDouble value)
    {
      SetComplianceInRange(value.Value);
      ConformSourceToCompliance();
    }

    protected override IQualifiedDouble[] GetCompliances()
    {
      return Traits.GetTypicalICompliances();
    }

    protected override SmuVsRanging CreateRangePredicate()
    {
      return new SmuVsAutoRanging();
    }

    // This function returns source value while output/sweep setting.
    private double SourceSetting
    {
      get { return this.wnxV.imm.Buffer.Source; }
      // The getter reads imm only; the setter writes imm and trig together, keeping the immediate
      // and triggered levels equal.
      set { this.wnxV.imm.Buffer.Source = this.wnxV.trig.Buffer.Source = value; }
    }

    //This function returns compliance value while output/sweep setting
    private double ComplianceSetting
    {
      get { return this.wnxV.comp.Buffer.Protection; }
      set { this.wnxV.comp.Buffer.Protection = value; }
    }

    private void SetSourceInRange(double value)
    {
      // The limit comes from GetMaxVsFor(0), not from the current compliance; both callers follow
      // this with ConformComplianceToSource.
      SourceSetting = AbsClip(value, Traits.GetMaxVsFor(0));
    }

    private void ConformComplianceToSource()
    {
      // The compliance is clipped to Traits' maximum for the present source, then SetImRange is
      // refreshed from the result.
      ComplianceSetting = AbsClip(ComplianceSetting, Traits.GetMaxIsFor(SourceSetting));
      SetImRange(ComplianceSetting);
    }

    private void SetComplianceInRange(double value)
    {
      ComplianceSetting = AbsClip(value, Traits.GetMaxIsFor(0));
      SetImRange(ComplianceSetting);
    }

    private void ConformSourceToCompliance()
    {
      // Goes through the SourceSetting setter, so trig is updated along with imm.
      SourceSetting = AbsClip(SourceSetting, Traits.GetMaxVsFor(ComplianceSetting));
    }

    public override bool IsHighVoltage
    {
      get
      {
        // Compares the magnitude of imm's source with 42: -50 gives 50 > 42, so true; exactly 42
        // gives false.
        return Math.Abs(this.wnxV.imm.Buffer.Source) > 42;
      }
    }

    private struct WnxVParam
    {
      public Command<SourFuncModeVolt> outputMode;
      public Command<SourFuncShapDC> shapeDC;
      public Command<SourVoltModeFix> modeFix;
      public Command<SourVoltRangAuto> srcRanging;
      public Command<SourVoltRangAutoLlimMin> srcRangingLlim;
      public Command<SourVoltImm> imm;
      public Command<SourVoltTrig> trig;
      public Command<SensCurrProt> comp;
    }
  }
}
