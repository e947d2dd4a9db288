/*
 * Holds the current-pulse bias setting of one SMU channel as eight cached instrument commands,
 * with the pulse base, pulse peak and voltage compliance kept in the imm, trig and comp buffers.
 * Each setter first snapshots the commands, then clips the new value into range and adjusts the
 * values that depend on it. It then publishes base, peak and compliance to PulseTimingCheckParams
 * under the channel's frame and slot. Last, it raises PulseSet when the compared buffers differ
 * from the snapshot. The order is always clip the changed value, conform the others, publish, then
 * notify.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Bus.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	/// <summary>
	/// Source ranging and compliance ranging are fixed to auto, and the output order is fixed at 1,
	/// so their setters do nothing.
	/// </summary>
	public class SmuIPulseBiasChannelSetting: SmuIBiasChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
	{
		/// <summary>
		/// Every command is bound to the unit's channel, base and peak start at 0 and compliance at
		/// 1. The Vm range then follows that compliance, and the starting values are published to
		/// the timing check under the unit's frame and slot. pulseSet is seeded with
		/// InstrumentalSetting.Fallback before any subscriber is added.
		/// </summary>
		public SmuIPulseBiasChannelSetting(ISetupContext context, Smu smu)
			: base(context, smu)
		{
			this.pwnxI = default(PwnxIParam);
			this.pwnxI.outputMode = new Command<SourFuncModeCurr>();
			this.pwnxI.shapePulse = new Command<SourFuncShapPuls>();
			this.pwnxI.modeFix = new Command<SourCurrModeFix>();
			this.pwnxI.srcRanging = new Command<SourCurrRangAuto>();
			this.pwnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			this.pwnxI.imm = new Command<SourCurrImm>();
			this.pwnxI.trig = new Command<SourCurrTrig>();
			this.pwnxI.comp = new Command<SensVoltProt>();
			this.pwnxI.outputMode.Buffer.Channel =
			this.pwnxI.shapePulse.Buffer.Channel = 
			this.pwnxI.modeFix.Buffer.Channel = 
			this.pwnxI.srcRanging.Buffer.Channel = 
			this.pwnxI.srcRangingLlim.Buffer.Channel = 
			this.pwnxI.imm.Buffer.Channel = 
			this.pwnxI.trig.Buffer.Channel = 
			this.pwnxI.comp.Buffer.Channel = 
			smu.Channel;
			this.pwnxI.imm.Buffer.Source = default(double);
			this.pwnxI.trig.Buffer.Source = default(double);
			this.pwnxI.comp.Buffer.Protection = 1;
			SetVmRange(ComplianceSetting);
			this.iFrameIndex = smu.Channel.FrameIndex;
			this.iSlotNum = smu.Channel.SlotNumber;
			SetPulseTimingCheckParams();
			this.pulseSet = InstrumentalSetting.Fallback;
		}
		/// <summary>
		/// Builds the same default commands for x's unit and publishes them, and only then calls
		/// Adopt(this, x), so adoption works on fully bound commands.
		/// </summary>
		public SmuIPulseBiasChannelSetting(SmuIBiasChannelSetting x)
			: base(Typesafe.ThrowForNull(x))
		{
			this.pwnxI = default(PwnxIParam);
			this.pwnxI.outputMode = new Command<SourFuncModeCurr>();
			this.pwnxI.shapePulse = new Command<SourFuncShapPuls>();
			this.pwnxI.modeFix = new Command<SourCurrModeFix>();
			this.pwnxI.srcRanging = new Command<SourCurrRangAuto>();
			this.pwnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			this.pwnxI.imm = new Command<SourCurrImm>();
			this.pwnxI.trig = new Command<SourCurrTrig>();
			this.pwnxI.comp = new Command<SensVoltProt>();
			this.pwnxI.outputMode.Buffer.Channel =
			this.pwnxI.shapePulse.Buffer.Channel =
			this.pwnxI.modeFix.Buffer.Channel =
			this.pwnxI.srcRanging.Buffer.Channel =
			this.pwnxI.srcRangingLlim.Buffer.Channel =
			this.pwnxI.imm.Buffer.Channel =
			this.pwnxI.trig.Buffer.Channel =
			this.pwnxI.comp.Buffer.Channel =
			GetUnit(x).Channel;
			this.pwnxI.imm.Buffer.Source = default(double);
			this.pwnxI.trig.Buffer.Source = default(double);
			this.pwnxI.comp.Buffer.Protection = 1;
			this.iFrameIndex = GetUnit(x).Channel.FrameIndex;
			this.iSlotNum = GetUnit(x).Channel.SlotNumber;
			SetPulseTimingCheckParams();
			this.pulseSet = InstrumentalSetting.Fallback;
			Adopt(this, x);
		}
		/// <summary>
		/// A null value is rejected by Typesafe.ThrowForNull before any clipping happens.
		/// </summary>
		IQualifiedDouble ISmuPulseBaseSetting.PulseBase
		{
			get { return GetPulseBase(); }
			set { SetPulseBase(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
		{
			get { return Traits.GetTypicalIPulseBases(); }
		}
		public event System.EventHandler PulseSet
		{
			add { this.pulseSet += value; }
			remove { this.pulseSet -= value; }
		}
		/// <summary>
		/// Timing is looked up for the current pulse peak, so it changes whenever the peak is set.
		/// </summary>
		SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
		{
			get
			{
				return Traits.GetPulseTimingForIPulsePeak(PulsePeakSetting).Value;
			}
		}
		/// <summary>
		/// The voltage bounds come from the nominal voltage range that covers the compliance, not
		/// from the compliance itself.
		/// </summary>
		public override void PredicateVRange(ref double minimum, ref double maximum)
		{
			var value = SmuVsRangeNominalValueFinder.Find(Traits, ComplianceSetting);
			InstrumentalSetting.Map(value, ref minimum, ref maximum);
		}
		/// <summary>
		/// The current bounds come from the nominal current range that covers the pulse peak; the
		/// base is not considered.
		/// </summary>
		public override void PredicateIRange(ref double minimum, ref double maximum)
		{
			var value = SmuIsRangeNominalValueFinder.Find(Traits, PulsePeakSetting);
			InstrumentalSetting.Map(value, ref minimum, ref maximum);
		}
		/// <summary>
		/// A new PulsedSmuTraits wraps the base traits on every read, so each Traits call in this
		/// class sees pulsed limits.
		/// </summary>
		protected override SmuTraits Traits
		{
			get { return new PulsedSmuTraits(base.Traits); }
		}
		/// <summary>
		/// The setting counts as still only when all eight commands report Cached.
		/// </summary>
		protected override bool TestSettingStillness()
		{
			return 
			this.pwnxI.outputMode.Cached &&
			this.pwnxI.shapePulse.Cached &&
			this.pwnxI.modeFix.Cached &&
			this.pwnxI.srcRanging.Cached &&
			this.pwnxI.srcRangingLlim.Cached &&
			this.pwnxI.imm.Cached &&
			this.pwnxI.trig.Cached &&
			this.pwnxI.comp.Cached;
		}
		/// <summary>
		/// The base class's commands come first, followed by these eight in a fixed order.
		/// </summary>
		protected override void CollectSetting(List<ICommandCache> commands)
		{
			base.CollectSetting(commands);
			commands.Add(this.pwnxI.outputMode);
			commands.Add(this.pwnxI.shapePulse);
			commands.Add(this.pwnxI.modeFix);
			commands.Add(this.pwnxI.srcRanging);
			commands.Add(this.pwnxI.srcRangingLlim);
			commands.Add(this.pwnxI.imm);
			commands.Add(this.pwnxI.trig);
			commands.Add(this.pwnxI.comp);
		}
		/// <summary>
		/// The channels are rebound first, and the snapshot is taken after that, so the snapshot
		/// and the live commands carry the same channel. The peak is then re-clipped against the
		/// new unit's traits, followed by the base, and then the compliance against both.
		/// </summary>
		protected override void ConformToUnit(Smu unit)
		{
			base.ConformToUnit(unit);
			this.pwnxI.outputMode.Buffer.Channel =
			this.pwnxI.shapePulse.Buffer.Channel =
			this.pwnxI.modeFix.Buffer.Channel =
			this.pwnxI.srcRanging.Buffer.Channel =
			this.pwnxI.srcRangingLlim.Buffer.Channel =
			this.pwnxI.imm.Buffer.Channel =
			this.pwnxI.trig.Buffer.Channel =
			this.pwnxI.comp.Buffer.Channel =
			unit.Channel;
			// The low-limit command is created fresh, copying only its channel; its buffer is
			// never compared in PwnxParamBufferEquals.
			var params0 = default(PwnxIParam);
			params0.outputMode = new Command<SourFuncModeCurr>(this.pwnxI.outputMode);
			params0.shapePulse = new Command<SourFuncShapPuls>(this.pwnxI.shapePulse);
			params0.modeFix = new Command<SourCurrModeFix>(this.pwnxI.modeFix);
			params0.srcRanging = new Command<SourCurrRangAuto>(this.pwnxI.srcRanging);
			params0.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			params0.srcRangingLlim.Buffer.Channel = this.pwnxI.srcRangingLlim.Buffer.Channel;
			params0.imm = new Command<SourCurrImm>(this.pwnxI.imm);
			params0.trig = new Command<SourCurrTrig>(this.pwnxI.trig);
			params0.comp = new Command<SensVoltProt>(this.pwnxI.comp);
			SetPulsePeakInRange(PulsePeakSetting);
			ConformPulseBaseToPulsePeak();
			ConformComplianceToPulseBase();
			ConformComplianceToPulsePeak();
			// The clipped values are published under the new unit's frame and slot.
			this.iFrameIndex = unit.Channel.FrameIndex;
			this.iSlotNum = unit.Channel.SlotNumber;
			SetPulseTimingCheckParams();
			OnPulseSet(params0);
		}
		/// <summary>
		/// The current passed on is whichever of base and peak has the larger magnitude, and a tie
		/// picks the base. For example, with base 0.1 and peak -0.5, the peak -0.5 is used.
		/// </summary>
		protected override void ConformToPower(double power)
		{
			var compliance = ComplianceSetting;
			ConformToPower(power, 
				(Math.Abs(PulseBaseSetting) < Math.Abs(PulsePeakSetting)) ? 
				PulsePeakSetting : PulseBaseSetting, 
				ref compliance);
			// The limit may only shrink here, never grow; it is set as SetCompliance sets a limit, so
			// the timing checks and PulseSet subscribers see it.
			if(Math.Abs(compliance) < Math.Abs(ComplianceSetting))
			{
				SetCompliance(Traits.CreateAutoRangingVsValue(compliance));
			}
		}
		/// <summary>
		/// The getter always returns 1, and the setter ignores its value.
		/// </summary>
		protected override int GetOutputOrder()
		{
			return 1;
		}
		protected override void SetOutputOrder(int value)
		{
		}
		protected override IDescriptor GetSourceRange()
		{
			return SmuIsRanging.IsAuto;
		}
		protected override void SetSourceRange(IDescriptor value)
		{
		}
		protected override IDescriptorSet GetSourceRanges()
		{
			return CreateDescriptorSet(SmuIsRanging.IsAuto.Name);
		}
		/// <summary>
		/// Reports the pulse peak, rounded to the resolution of the range that covers the larger of
		/// base and peak. With base 0.2 and peak 0.05, for example, the range is chosen for 0.2.
		/// </summary>
		protected override IQualifiedDouble GetSource()
		{
			var pred = PredicateIsRange(PulseBaseSetting, PulsePeakSetting);
			return Qualify(PulsePeakSetting, pred.Resolution);
		}
		/// <summary>
		/// The peak is set first; the base then shrinks to fit it, and the compliance is clipped
		/// against the base and then the peak.
		/// </summary>
		protected override void SetSource(IQualifiedDouble value)
		{
			var params0 = default(PwnxIParam);
			params0.outputMode = new Command<SourFuncModeCurr>(this.pwnxI.outputMode);
			params0.shapePulse = new Command<SourFuncShapPuls>(this.pwnxI.shapePulse);
			params0.modeFix = new Command<SourCurrModeFix>(this.pwnxI.modeFix);
			params0.srcRanging = new Command<SourCurrRangAuto>(this.pwnxI.srcRanging);
			params0.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			params0.srcRangingLlim.Buffer.Channel = this.pwnxI.srcRangingLlim.Buffer.Channel;
			params0.imm = new Command<SourCurrImm>(this.pwnxI.imm);
			params0.trig = new Command<SourCurrTrig>(this.pwnxI.trig);
			params0.comp = new Command<SensVoltProt>(this.pwnxI.comp);
			SetPulsePeakInRange(value.Value);
			ConformPulseBaseToPulsePeak();
			ConformComplianceToPulseBase();
			ConformComplianceToPulsePeak();
			SetPulseTimingCheckParams();
			OnPulseSet(params0);
		}
		protected override IQualifiedDouble[] GetSources()
		{
			return Traits.GetTypicalIPulsePeaks();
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
			return CreateDescriptorSet(SmuVmRanging.VmAuto.Name);
		}
		/// <summary>
		/// The compliance is reported as an auto-ranging voltage value.
		/// </summary>
		protected override IQualifiedDouble GetCompliance()
		{
			return Traits.CreateAutoRangingVsValue(ComplianceSetting);
		}
		/// <summary>
		/// The compliance is clipped to its zero-current limits first, and then base and peak
		/// shrink to fit it. The compliance is not adjusted back afterwards.
		/// </summary>
		protected override void SetCompliance(IQualifiedDouble value)
		{
			var params0 = default(PwnxIParam);
			params0.outputMode = new Command<SourFuncModeCurr>(this.pwnxI.outputMode);
			params0.shapePulse = new Command<SourFuncShapPuls>(this.pwnxI.shapePulse);
			params0.modeFix = new Command<SourCurrModeFix>(this.pwnxI.modeFix);
			params0.srcRanging = new Command<SourCurrRangAuto>(this.pwnxI.srcRanging);
			params0.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			params0.srcRangingLlim.Buffer.Channel = this.pwnxI.srcRangingLlim.Buffer.Channel;
			params0.imm = new Command<SourCurrImm>(this.pwnxI.imm);
			params0.trig = new Command<SourCurrTrig>(this.pwnxI.trig);
			params0.comp = new Command<SensVoltProt>(this.pwnxI.comp);
			SetComplianceInRange(value.Value);
			ConformPulseBaseToCompliance();
			ConformPulsePeakToCompliance();
			SetPulseTimingCheckParams();
			OnPulseSet(params0);
		}
		protected override IQualifiedDouble[] GetCompliances()
		{
			return Traits.GetTypicalPulsedVCompliances();
		}
		/// <summary>
		/// The base is rounded with the same range resolution that GetSource uses, so base and peak
		/// share one resolution.
		/// </summary>
		protected IQualifiedDouble GetPulseBase()
		{
			var pred = PredicateIsRange(PulseBaseSetting, PulsePeakSetting);
			return Qualify(PulseBaseSetting, pred.Resolution);
		}
		/// <summary>
		/// Only the compliance is re-clipped, against the base; the peak is left unchanged, and the
		/// base cannot exceed the limit the peak allows.
		/// </summary>
		protected void SetPulseBase(IQualifiedDouble value)
		{
			var params0 = default(PwnxIParam);
			params0.outputMode = new Command<SourFuncModeCurr>(this.pwnxI.outputMode);
			params0.shapePulse = new Command<SourFuncShapPuls>(this.pwnxI.shapePulse);
			params0.modeFix = new Command<SourCurrModeFix>(this.pwnxI.modeFix);
			params0.srcRanging = new Command<SourCurrRangAuto>(this.pwnxI.srcRanging);
			params0.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
			params0.srcRangingLlim.Buffer.Channel = this.pwnxI.srcRangingLlim.Buffer.Channel;
			params0.imm = new Command<SourCurrImm>(this.pwnxI.imm);
			params0.trig = new Command<SourCurrTrig>(this.pwnxI.trig);
			params0.comp = new Command<SensVoltProt>(this.pwnxI.comp);
			SetPulseBaseInRange(value.Value);
			ConformPulseBaseToPulsePeak();
			ConformComplianceToPulseBase();
			SetPulseTimingCheckParams();
			OnPulseSet(params0);
		}
		protected override SmuIsRanging CreateRangePredicate()
		{
			return new SmuIsAutoRanging();
		}
		/// <summary>
		/// On any exception, this falls back to the range for the maximum pulse peak allowed at
		/// zero compliance.
		/// </summary>
		private SmuIsRange PredicateIsRange(double pulseBase, double pulsePeak)
		{
			try
			{
				return Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak)));
			}
			catch
			{
				return Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Traits.GetMaxIPulsePeakForVCompliance(0));
			}
		}
		/// <summary>
		/// These three properties are the only storage for base, peak and compliance; they read and
		/// write the command buffers directly.
		/// </summary>
		private double PulseBaseSetting
		{
			get
			{
				return this.pwnxI.imm.Buffer.Source;
			}
			set
			{
				this.pwnxI.imm.Buffer.Source = value;
			}
		}
		private double PulsePeakSetting
		{
			get
			{
				return this.pwnxI.trig.Buffer.Source;
			}
			set
			{
				this.pwnxI.trig.Buffer.Source = value;
			}
		}
		private double ComplianceSetting
		{
			get
			{
				return this.pwnxI.comp.Buffer.Protection;
			}
			set
			{
				this.pwnxI.comp.Buffer.Protection = value;
			}
		}
		/// <summary>
		/// Only the outputMode, imm, trig and comp buffers are compared, so a change confined to
		/// the other four commands raises no event.
		/// </summary>
		private void OnPulseSet(PwnxIParam x)
		{
			if(PwnxParamBufferEquals(this.pwnxI, x))
				return;
			this.pulseSet(this, EventArgs.Empty);
		}
		/// <summary>
		/// The magnitude is clipped to the largest base allowed at zero compliance, then rounded to
		/// the resolution of the range for the new base and the current peak.
		/// </summary>
		private void SetPulseBaseInRange(double value)
		{
			PulseBaseSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulseBaseForVCompliance(0));
			PulseBaseSetting = Qualify(PulseBaseSetting, PredicateIsRange(PulseBaseSetting, PulsePeakSetting).Resolution).Value;
		}
		private void SetPulsePeakInRange(double value)
		{
			PulsePeakSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulsePeakForVCompliance(0));
			PulsePeakSetting = Qualify(PulsePeakSetting, PredicateIsRange(PulseBaseSetting, PulsePeakSetting).Resolution).Value;
		}
		/// <summary>
		/// The base is clipped to the limit for the peak and then given the peak's sign. For
		/// example, base 0.3 with peak -0.5 becomes -0.3. A zero product is left as it is.
		/// </summary>
		private void ConformPulseBaseToPulsePeak()
		{
			PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForIPulsePeak(PulsePeakSetting));
			if(PulseBaseSetting * PulsePeakSetting < 0)
				PulseBaseSetting *= -1;
		}
		private void ConformComplianceToPulseBase()
		{
			ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxVComplianceForIPulseBase(PulseBaseSetting));
			SetVmRange(ComplianceSetting);
		}
		private void ConformComplianceToPulsePeak()
		{
			ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxVComplianceForIPulsePeak(PulsePeakSetting));
			SetVmRange(ComplianceSetting);
		}
		/// <summary>
		/// The nested clips keep the compliance within the smaller of the two zero-current limits.
		/// </summary>
		private void SetComplianceInRange(double value)
		{
			ComplianceSetting = InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, Traits.GetMaxVComplianceForIPulseBase(0)), Traits.GetMaxVComplianceForIPulsePeak(0));
			SetVmRange(ComplianceSetting);
		}
		private void ConformPulseBaseToCompliance()
		{
			PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForVCompliance(ComplianceSetting));
		}
		private void ConformPulsePeakToCompliance()
		{
			PulsePeakSetting = InstrumentalSetting.AbsClip(PulsePeakSetting, Traits.GetMaxIPulsePeakForVCompliance(ComplianceSetting));
		}
		/// <summary>
		/// The snapshot must hold separate Command objects; if it shared the live ones, this
		/// comparison would always succeed and PulseSet would never fire.
		/// </summary>
		private bool PwnxParamBufferEquals(PwnxIParam srcX, PwnxIParam srcY)
		{
			return
			srcX.outputMode.BufferEquals(srcY.outputMode) &&
			srcX.imm.BufferEquals(srcY.imm) &&
			srcX.trig.BufferEquals(srcY.trig) &&
			srcX.comp.BufferEquals(srcY.comp);
		}
		/// <summary>
		/// The comparison is strict, so a compliance magnitude of exactly 42 does not count.
		/// </summary>
		public override bool IsHighVoltage
		{
			get
			{
				return (Math.Abs(pwnxI.comp.Buffer.Protection) > 42);
			}
		}
		/// <summary>
		/// Called after every value change, so the shared singleton always holds this channel's
		/// latest base, peak and compliance.
		/// </summary>
		private void SetPulseTimingCheckParams()
		{
			PulseTimingCheckParams.Inst().SetPulseBaseValue(this.iFrameIndex, this.iSlotNum, this.PulseBaseSetting);
			PulseTimingCheckParams.Inst().SetStartValue(this.iFrameIndex, this.iSlotNum, this.PulsePeakSetting);
			PulseTimingCheckParams.Inst().SetPulseComplianceValue(this.iFrameIndex, this.iSlotNum, this.ComplianceSetting);
		}

		/// <summary>
		/// Copying this struct copies only command references, so snapshots build new Command
		/// objects from the live ones instead.
		/// </summary>
		private struct PwnxIParam
		{
			public Command<SourFuncModeCurr> outputMode;
			public Command<SourFuncShapPuls> shapePulse;
			public Command<SourCurrModeFix> modeFix;
			public Command<SourCurrRangAuto> srcRanging;
			public Command<SourCurrRangAutoLlimMin> srcRangingLlim;
			public Command<SourCurrImm> imm;
			public Command<SourCurrTrig> trig;
			public Command<SensVoltProt> comp;
		}
		private PwnxIParam pwnxI;
		private System.EventHandler pulseSet;

		/// <summary>
		/// These are the key under which the timing-check values are published, and ConformToUnit
		/// updates them.
		/// </summary>
		private int iFrameIndex;
		private int iSlotNum;
	}
}
