/*
 * Configures one SMU channel as a fixed-mode DC current source with a voltage compliance, held as
 * eight instrument commands that all target that unit's channel. Both constructors build the same
 * command set; one starts from a unit with zero source and a compliance of 1.0, the other takes
 * its state from an existing current-bias setting through Adopt. Setting the source clips it and
 * then clips the compliance to the limit Traits gives for that source, and setting the compliance
 * does the reverse. Source and compliance ranging are both fixed to auto, so the range setters
 * ignore their input. CollectSetting supplies the commands, and TestSettingStillness reports
 * whether every one of them is cached.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    public class SmuIStepBiasChannelSetting : SmuIBiasChannelSetting
    {
        public SmuIStepBiasChannelSetting(ISetupContext context, Smu smu)
            : base(context, smu)
        {
            // The commands must exist before SetVmRange reads ComplianceSetting, because both
            // setting properties read and write the command buffers directly.
            this.wnxI = new WnxIParam();
            this.wnxI.outputMode = new Command<SourFuncModeCurr>();
            this.wnxI.shapeDC = new Command<SourFuncShapDC>();
            this.wnxI.modeFix = new Command<SourCurrModeFix>();
            this.wnxI.srcRanging = new Command<SourCurrRangAuto>();
            this.wnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.wnxI.imm = new Command<SourCurrImm>();
            this.wnxI.trig = new Command<SourCurrTrig>();
            this.wnxI.comp = new Command<SensVoltProt>();
            // The chained assignment points all eight command buffers at the same unit channel.
            this.wnxI.outputMode.Buffer.Channel = this.wnxI.shapeDC.Buffer.Channel = this.wnxI.modeFix.Buffer.Channel = this.wnxI.srcRanging.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel = this.wnxI.imm.Buffer.Channel = this.wnxI.trig.Buffer.Channel = this.wnxI.comp.Buffer.Channel = smu.Channel;
            // The immediate and triggered levels both start at 0.0, so SourceSetting starts at
            // zero.
            this.wnxI.imm.Buffer.Source = 0.0;
            this.wnxI.trig.Buffer.Source = 0.0;
            this.wnxI.comp.Buffer.Protection = 1.0;
            // The measure range is derived from the starting compliance of 1.0.
            SetVmRange(ComplianceSetting);
        }

        public SmuIStepBiasChannelSetting(SmuIBiasChannelSetting x)
            : base(Typesafe.ThrowForNull<SmuIBiasChannelSetting>(x))
        {
            this.wnxI = new WnxIParam();
            this.wnxI.outputMode = new Command<SourFuncModeCurr>();
            this.wnxI.shapeDC = new Command<SourFuncShapDC>();
            this.wnxI.modeFix = new Command<SourCurrModeFix>();
            this.wnxI.srcRanging = new Command<SourCurrRangAuto>();
            this.wnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.wnxI.imm = new Command<SourCurrImm>();
            this.wnxI.trig = new Command<SourCurrTrig>();
            this.wnxI.comp = new Command<SensVoltProt>();
            // The channel comes from the unit of the setting being copied, so every command
            // targets the same SMU as x.
            this.wnxI.outputMode.Buffer.Channel = this.wnxI.shapeDC.Buffer.Channel = this.wnxI.modeFix.Buffer.Channel = this.wnxI.srcRanging.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel = this.wnxI.imm.Buffer.Channel = this.wnxI.trig.Buffer.Channel = this.wnxI.comp.Buffer.Channel = GetUnit(x).Channel;
            this.wnxI.imm.Buffer.Source = 0.0;
            this.wnxI.trig.Buffer.Source = 0.0;
            this.wnxI.comp.Buffer.Protection = 1.0;
            // Adopt runs only after every command exists and has its channel set.
            Adopt(this, x);
        }

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage range bounds follow the compliance value, since voltage is the measured
            // quantity here.
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(Traits, ComplianceSetting), ref minimum, ref maximum);
        }

        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current range bounds follow the source value.
            InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(Traits, SourceSetting), ref minimum, ref maximum);
        }

        protected override bool TestSettingStillness()
        {
            // Returns true only when all eight commands are cached; a single uncached command
            // makes it false.
            return this.wnxI.outputMode.Cached && this.wnxI.shapeDC.Cached && this.wnxI.modeFix.Cached && this.wnxI.srcRanging.Cached && this.wnxI.srcRangingLlim.Cached && this.wnxI.imm.Cached && this.wnxI.trig.Cached && this.wnxI.comp.Cached;
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            // The base commands come first, followed by these eight in a fixed order.
            base.CollectSetting(commands);
            commands.Add(this.wnxI.outputMode);
            commands.Add(this.wnxI.shapeDC);
            commands.Add(this.wnxI.modeFix);
            commands.Add(this.wnxI.srcRanging);
            commands.Add(this.wnxI.srcRangingLlim);
            commands.Add(this.wnxI.imm);
            commands.Add(this.wnxI.trig);
            commands.Add(this.wnxI.comp);
        }

        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);
            // Rebinds every command to the new unit, then re-clips the source and then the
            // compliance against that unit's Traits limits.
            this.wnxI.outputMode.Buffer.Channel = this.wnxI.shapeDC.Buffer.Channel = this.wnxI.modeFix.Buffer.Channel = this.wnxI.srcRanging.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel = this.wnxI.imm.Buffer.Channel = this.wnxI.trig.Buffer.Channel = this.wnxI.comp.Buffer.Channel = unit.Channel;
            this.SetSourceInRange(this.SourceSetting);
            this.ConformComplianceToSource();
        }

        protected override int GetOutputOrder()
        {
            // The output order is always 1, and the setter below discards any value.
            return 1;
        }

        protected override void SetOutputOrder(int value)
        {
        }

        protected override IDescriptor GetSourceRange()
        {
            // Source ranging is always auto, which matches the SourCurrRangAuto command.
            return SmuIsRanging.IsAuto;
        }

        protected override void SetSourceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetSourceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(new[] { SmuIsRanging.IsAuto.Name });
        }

        protected override IQualifiedDouble GetSource()
        {
            return Traits.CreateAutoRangingIsValue(this.SourceSetting);
        }

        protected override void SetSource(IQualifiedDouble value)
        {
            // The source is clipped first, so the compliance is then limited by the final source
            // value.
            this.SetSourceInRange(value.Value);
            this.ConformComplianceToSource();
        }

        protected override IQualifiedDouble[] GetSources()
        {
            return Traits.GetTypicalISources();
        }

        protected override IDescriptor GetComplianceRange()
        {
            return SmuVmRanging.VmAuto;
        }

        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(new[] { SmuVmRanging.VmAuto.Name });
        }

        protected override IQualifiedDouble GetCompliance()
        {
            return Traits.CreateAutoRangingVsValue(this.ComplianceSetting);
        }

        protected override void SetCompliance(IQualifiedDouble value)
        {
            // This is the reverse of SetSource: the compliance is clipped first, then the source
            // is limited by it.
            this.SetComplianceInRange(value.Value);
            this.ConformSourceToCompliance();
        }

        protected override IQualifiedDouble[] GetCompliances()
        {
            return Traits.GetTypicalVCompliances();
        }

        protected override SmuIsRanging CreateRangePredicate()
        {
            return new SmuIsAutoRanging();
        }

        private double SourceSetting
        {
            get
            {
                // The immediate level is the stored value, and the triggered level mirrors it.
                return this.wnxI.imm.Buffer.Source;
            }
            set
            {
                // Both levels are written together, so the immediate and triggered source values
                // never differ.
                this.wnxI.imm.Buffer.Source = this.wnxI.trig.Buffer.Source = value;
            }
        }

        private double ComplianceSetting
        {
            get
            {
                return this.wnxI.comp.Buffer.Protection;
            }
            set
            {
                this.wnxI.comp.Buffer.Protection = value;
            }
        }

        private void SetSourceInRange(double value)
        {
            // The cap is the limit Traits returns for a zero compliance, not the limit for the
            // current compliance.
            this.SourceSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIsFor(0.0));
        }

        private void ConformComplianceToSource()
        {
            // The measure range is reset after each clip so it follows the adjusted compliance.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, Traits.GetMaxVsFor(this.SourceSetting));
            SetVmRange(this.ComplianceSetting);
        }

        private void SetComplianceInRange(double value)
        {
            // As with the source, the cap is the limit Traits returns for a zero source.
            this.ComplianceSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVsFor(0.0));
            SetVmRange(this.ComplianceSetting);
        }

        private void ConformSourceToCompliance()
        {
            // This does not call SetVmRange, because only the source value changes.
            this.SourceSetting = InstrumentalSetting.AbsClip(this.SourceSetting, Traits.GetMaxIsFor(this.ComplianceSetting));
        }

        public override bool IsHighVoltage
        {
            get
            {
                // The check compares the compliance magnitude, so a compliance of -50 gives 50 >
                // 42 and returns true, while exactly 42.0 returns false.
                return Math.Abs(this.wnxI.comp.Buffer.Protection) > 42.0;
            }
        }

        /// <summary>
        /// Groups the eight commands; it lives in a field, so assignments through this.wnxI change
        /// the stored struct in place.
        /// </summary>
        private struct WnxIParam
        {
            public Command<SourFuncModeCurr> outputMode;
            public Command<SourFuncShapDC> shapeDC;
            public Command<SourCurrModeFix> modeFix;
            public Command<SourCurrRangAuto> srcRanging;
            public Command<SourCurrRangAutoLlimMin> srcRangingLlim;
            public Command<SourCurrImm> imm;
            public Command<SourCurrTrig> trig;
            public Command<SensVoltProt> comp;
        }

        private WnxIParam wnxI;
    }
}
