/*
 * Keeps the voltage-pulse output of one SMU channel as eight cached instrument commands. The pulse
 * base is held in the immediate source level, the pulse peak in the triggered source level, and
 * the current limit in the protection level. Each setter snapshots those commands and clips the
 * changed value against the channel traits. It then pulls the other two values into agreement and
 * publishes all three numbers to the shared PulseTimingCheckParams store under the channel's frame
 * and slot. PulseSet is raised only when the compared buffers changed. iFrameIndex and iSlotNum
 * must be set before any publish, which both constructors and ConformToUnit do.
 */
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Library;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	/// <summary>
	/// Pulsed voltage source whose source and compliance ranges are fixed at auto; base, peak and
	/// compliance limit one another through the traits returned by Traits.
	/// </summary>
	public class SmuVPulseBiasChannelSetting : SmuVBiasChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
	{
		/// <summary>
		/// The command objects must exist before anything reads PulseBaseSetting, PulsePeakSetting
		/// or ComplianceSetting, because those properties read straight from the command buffers.
		/// </summary>
		public SmuVPulseBiasChannelSetting(ISetupContext context, Smu smu) : base(context, smu)
		{
			this.pwnxV = new PwnxVParam();
			this.pwnxV.outputMode = new Command<SourFuncModeVolt>();
			this.pwnxV.shapePulse = new Command<SourFuncShapPuls>();
			this.pwnxV.modeFix = new Command<SourVoltModeFix>();
			this.pwnxV.srcRanging = new Command<SourVoltRangAuto>();
			this.pwnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			this.pwnxV.imm = new Command<SourVoltImm>();
			this.pwnxV.trig = new Command<SourVoltTrig>();
			this.pwnxV.comp = new Command<SensCurrProt>();

			// Every command targets the same channel; ConformToUnit repeats this chained
			// assignment when the unit changes.
			this.pwnxV.outputMode.Buffer.Channel =
			this.pwnxV.shapePulse.Buffer.Channel =
			this.pwnxV.modeFix.Buffer.Channel =
			this.pwnxV.srcRanging.Buffer.Channel =
			this.pwnxV.srcRangingLlim.Buffer.Channel =
			this.pwnxV.imm.Buffer.Channel =
			this.pwnxV.trig.Buffer.Channel =
			this.pwnxV.comp.Buffer.Channel =
			smu.Channel;

			this.pwnxV.imm.Buffer.Source = 0.0;
			this.pwnxV.trig.Buffer.Source = 0.0;
			// 0.1e-3 A is 100 µA, and that starting limit is passed on to SetImRange.
			this.pwnxV.comp.Buffer.Protection = 0.1e-3;
			SetImRange(ComplianceSetting);

			// 펄스 타이밍 체크용 데이터 세팅
			this.iFrameIndex = smu.Channel.FrameIndex;
			this.iSlotNum = smu.Channel.SlotNumber;
			// Publishes the starting values 0 V, 0 V and 100 µA so the timing checks know this
			// channel before any setter runs.
			this.SetPulseTimingCheckParams();
			// pulseSet starts as InstrumentalSetting.Fallback, and OnPulseSet invokes the field
			// with no null check.
			this.pulseSet = InstrumentalSetting.Fallback;
		}

		/// <summary>
		/// Turns a plain voltage bias setting into a pulsed one on the same unit, with the same
		/// starting values as the other constructor.
		/// </summary>
		public SmuVPulseBiasChannelSetting(SmuVBiasChannelSetting x) : base(Typesafe.ThrowForNull(x))
		{
			this.pwnxV = new PwnxVParam();
			this.pwnxV.outputMode = new Command<SourFuncModeVolt>();
			this.pwnxV.shapePulse = new Command<SourFuncShapPuls>();
			this.pwnxV.modeFix = new Command<SourVoltModeFix>();
			this.pwnxV.srcRanging = new Command<SourVoltRangAuto>();
			this.pwnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			this.pwnxV.imm = new Command<SourVoltImm>();
			this.pwnxV.trig = new Command<SourVoltTrig>();
			this.pwnxV.comp = new Command<SensCurrProt>();

			this.pwnxV.outputMode.Buffer.Channel =
			this.pwnxV.shapePulse.Buffer.Channel =
			this.pwnxV.modeFix.Buffer.Channel =
			this.pwnxV.srcRanging.Buffer.Channel =
			this.pwnxV.srcRangingLlim.Buffer.Channel =
			this.pwnxV.imm.Buffer.Channel =
			this.pwnxV.trig.Buffer.Channel =
			this.pwnxV.comp.Buffer.Channel =
			ChannelSetting<Smu>.GetUnit(x).Channel;

			this.pwnxV.imm.Buffer.Source = 0.0;
			this.pwnxV.trig.Buffer.Source = 0.0;
			this.pwnxV.comp.Buffer.Protection = 0.1e-3;

			// 펄스 타이밍 체크용 데이터 세팅
			this.iFrameIndex = ChannelSetting<Smu>.GetUnit(x).Channel.FrameIndex;
			this.iSlotNum = ChannelSetting<Smu>.GetUnit(x).Channel.SlotNumber;
			this.SetPulseTimingCheckParams();
			this.pulseSet = InstrumentalSetting.Fallback;
			// Adopt runs last, after pwnxV, the frame and the slot exist, so whatever it takes
			// from x lands on a fully built object.
			SmuBiasChannelSetting.Adopt(this, x);
		}

		/// <summary>
		/// Reads quantize the base to the resolution of the current range; writes reject null via
		/// Typesafe.ThrowForNull and go through SetPulseBase.
		/// </summary>
		IQualifiedDouble ISmuPulseBaseSetting.PulseBase
		{
			get { return this.GetPulseBase(); }
			set { this.SetPulseBase(Typesafe.ThrowForNull(value)); }
		}

		IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
		{
			get { return Traits.GetTypicalVPulseBases(); }
		}

		/// <summary>
		/// Custom accessors combine handlers into the pulseSet field, which OnPulseSet calls
		/// directly.
		/// </summary>
		public event EventHandler PulseSet
		{
			add { this.pulseSet += value; }
			remove { this.pulseSet -= value; }
		}

		/// <summary>
		/// Pulse timing limits are looked up from the present current limit alone.
		/// </summary>
		SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
		{
			get { return Traits.GetPulseTimingForICompliance(this.ComplianceSetting).Value; }
		}

		/// <summary>
		/// Reports the nominal value of the voltage range that covers the pulse peak, as found by
		/// SmuVsRangeNominalValueFinder; the base does not enter this bound.
		/// </summary>
		public override void PredicateVRange(ref double minimum, ref double maximum)
		{
			InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(this.Traits, this.PulsePeakSetting), ref minimum, ref maximum);
		}

		/// <summary>
		/// Same lookup for current, driven by the compliance value.
		/// </summary>
		public override void PredicateIRange(ref double minimum, ref double maximum)
		{
			InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(this.Traits, this.ComplianceSetting), ref minimum, ref maximum);
		}

		/// <summary>
		/// A new PulsedSmuTraits wraps the base traits on each read, so every limit lookup in this
		/// class uses the pulsed limits.
		/// </summary>
		protected override SmuTraits Traits
		{
			get { return new PulsedSmuTraits(base.Traits); }
		}

		/// <summary>
		/// True only when all eight commands report Cached; a single stale command makes the
		/// setting count as changed.
		/// </summary>
		protected override bool TestSettingStillness()
		{
			return
			this.pwnxV.outputMode.Cached &&
			this.pwnxV.shapePulse.Cached &&
			this.pwnxV.modeFix.Cached &&
			this.pwnxV.srcRanging.Cached &&
			this.pwnxV.srcRangingLlim.Cached &&
			this.pwnxV.imm.Cached &&
			this.pwnxV.trig.Cached &&
			this.pwnxV.comp.Cached;
		}

		/// <summary>
		/// Base commands are appended first, then the eight pulse commands in a fixed order.
		/// </summary>
		protected override void CollectSetting(System.Collections.Generic.List<ICommandCache> commands)
		{
			base.CollectSetting(commands);
			commands.Add(this.pwnxV.outputMode);
			commands.Add(this.pwnxV.shapePulse);
			commands.Add(this.pwnxV.modeFix);
			commands.Add(this.pwnxV.srcRanging);
			commands.Add(this.pwnxV.srcRangingLlim);
			commands.Add(this.pwnxV.imm);
			commands.Add(this.pwnxV.trig);
			commands.Add(this.pwnxV.comp);
		}

		/// <summary>
		/// After moving to another unit, the stored values are re-clipped, because that unit's
		/// traits may allow different limits.
		/// </summary>
		protected override void ConformToUnit(Smu unit)
		{
			base.ConformToUnit(unit);

			this.pwnxV.outputMode.Buffer.Channel =
			this.pwnxV.shapePulse.Buffer.Channel =
			this.pwnxV.modeFix.Buffer.Channel =
			this.pwnxV.srcRanging.Buffer.Channel =
			this.pwnxV.srcRangingLlim.Buffer.Channel =
			this.pwnxV.imm.Buffer.Channel =
			this.pwnxV.trig.Buffer.Channel =
			this.pwnxV.comp.Buffer.Channel =
			unit.Channel;

			// The snapshot is taken after the channel change, so OnPulseSet compares only the
			// values altered by the clipping below.
			PwnxVParam x;
			x.outputMode = new Command<SourFuncModeVolt>(this.pwnxV.outputMode);
			x.shapePulse = new Command<SourFuncShapPuls>(this.pwnxV.shapePulse);
			x.modeFix = new Command<SourVoltModeFix>(this.pwnxV.modeFix);
			x.srcRanging = new Command<SourVoltRangAuto>(this.pwnxV.srcRanging);
			// 설정값에 대한 캐시는 필요하지 않음
			x.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			x.srcRangingLlim.Buffer.Channel = this.pwnxV.srcRangingLlim.Buffer.Channel;
			x.imm = new Command<SourVoltImm>(this.pwnxV.imm);
			x.trig = new Command<SourVoltTrig>(this.pwnxV.trig);
			x.comp = new Command<SensCurrProt>(this.pwnxV.comp);

			// Passing the current peak back through SetPulsePeakInRange re-clips and re-quantizes
			// it; the base and the compliance then follow as in SetSource.
			this.SetPulsePeakInRange(this.PulsePeakSetting);
			this.ConformPulseBaseToPulsePeak();
			this.ConformComplianceToPulseBase();
			this.ConformComplianceToPulsePeak();
			// The clipped values are published under the new unit's frame and slot.
			this.iFrameIndex = unit.Channel.FrameIndex;
			this.iSlotNum = unit.Channel.SlotNumber;
			this.SetPulseTimingCheckParams();
			this.OnPulseSet(x);
		}

		protected override void ConformToPower(double power)
		{
			double compliance = this.ComplianceSetting;
			// Uses whichever of base and peak has the larger magnitude, and the base on a tie;
			// base 2 V with peak -5 V passes -5 V.
			this.ConformToPower(power, Math.Abs(this.PulseBaseSetting) < Math.Abs(this.PulsePeakSetting) ? this.PulsePeakSetting : this.PulseBaseSetting, ref compliance);
			// The result can only lower the current limit, never raise it; it is set as SetCompliance
			// sets a limit, so the timing checks and PulseSet subscribers see it.
			if (Math.Abs(compliance) < Math.Abs(this.ComplianceSetting))
			{
				this.SetCompliance(this.Traits.CreateAutoRangingPulsedIsValue(compliance));
			}
		}

		/// <summary>
		/// GetOutputOrder always returns 1, so values written through SetOutputOrder have no
		/// effect.
		/// </summary>
		protected override int GetOutputOrder()
		{
			return 1;
		}

		protected override void SetOutputOrder(int value)
		{
		}

		/// <summary>
		/// Auto is the only range offered for both source and compliance, so the range setters have
		/// nothing to choose.
		/// </summary>
		protected override IDescriptor GetSourceRange()
		{
			return SmuVsRanging.VsAuto;
		}

		protected override void SetSourceRange(IDescriptor value)
		{
		}

		protected override IDescriptorSet GetSourceRanges()
		{
			return InstrumentalSetting.CreateDescriptorSet(new string[] { SmuVsRanging.VsAuto.Name });
		}

		/// <summary>
		/// The source shown is the peak, quantized to the resolution of the range that covers both
		/// base and peak.
		/// </summary>
		protected override IQualifiedDouble GetSource()
		{
			return InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
		}

		protected override void SetSource(IQualifiedDouble value)
		{
			// These copies hold the commands as they were before the change, and OnPulseSet
			// compares them with the result; srcRangingLlim gets only its channel because its
			// value is never compared.
			PwnxVParam x;
			x.outputMode = new Command<SourFuncModeVolt>(this.pwnxV.outputMode);
			x.shapePulse = new Command<SourFuncShapPuls>(this.pwnxV.shapePulse);
			x.modeFix = new Command<SourVoltModeFix>(this.pwnxV.modeFix);
			x.srcRanging = new Command<SourVoltRangAuto>(this.pwnxV.srcRanging);
			// 설정값에 대한 캐시는 필요하지 않음
			x.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			x.srcRangingLlim.Buffer.Channel = this.pwnxV.srcRangingLlim.Buffer.Channel;
			x.imm = new Command<SourVoltImm>(this.pwnxV.imm);
			x.trig = new Command<SourVoltTrig>(this.pwnxV.trig);
			x.comp = new Command<SensCurrProt>(this.pwnxV.comp);

			// Peak first, then the base is clipped to the new peak, then the compliance to base
			// and peak, so the compliance is checked against final voltages.
			this.SetPulsePeakInRange(value.Value);
			this.ConformPulseBaseToPulsePeak();
			this.ConformComplianceToPulseBase();
			this.ConformComplianceToPulsePeak();
			// 펄스 타이밍 체크용 데이터 세팅
			this.SetPulseTimingCheckParams();
			this.OnPulseSet(x);
		}

		protected override IQualifiedDouble[] GetSources()
		{
			return Traits.GetTypicalVPulsePeaks();
		}

		protected override IDescriptor GetComplianceRange()
		{
			return SmuImRanging.ImAuto;
		}

		protected override void SetComplianceRange(IDescriptor value)
		{
		}

		protected override IDescriptorSet GetComplianceRanges()
		{
			return InstrumentalSetting.CreateDescriptorSet(new string[] { SmuImRanging.ImAuto.Name });
		}

		protected override IQualifiedDouble GetCompliance()
		{
			return this.Traits.CreateAutoRangingPulsedIsValue(ComplianceSetting);
		}

		protected override void SetCompliance(IQualifiedDouble value)
		{
			PwnxVParam x;
			x.outputMode = new Command<SourFuncModeVolt>(this.pwnxV.outputMode);
			x.shapePulse = new Command<SourFuncShapPuls>(this.pwnxV.shapePulse);
			x.modeFix = new Command<SourVoltModeFix>(this.pwnxV.modeFix);
			x.srcRanging = new Command<SourVoltRangAuto>(this.pwnxV.srcRanging);
			// 설정값에 대한 캐시는 필요하지 않음
			x.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			x.srcRangingLlim.Buffer.Channel = this.pwnxV.srcRangingLlim.Buffer.Channel;
			x.imm = new Command<SourVoltImm>(this.pwnxV.imm);
			x.trig = new Command<SourVoltTrig>(this.pwnxV.trig);
			x.comp = new Command<SensCurrProt>(this.pwnxV.comp);

			// Here the compliance is settled first against the zero-volt maxima, and the voltages
			// give way to it rather than the reverse.
			this.SetComplianceInRange(value.Value);
			this.ConformPulseBaseToCompliance();
			this.ConformPulsePeakToCompliance();
			// 펄스 타이밍 체크용 데이터 세팅
			this.SetPulseTimingCheckParams();
			this.OnPulseSet(x);
		}

		protected override IQualifiedDouble[] GetCompliances()
		{
			return Traits.GetTypicalPulsedICompliances();
		}

		protected IQualifiedDouble GetPulseBase()
		{
			return InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution);
		}

		/// <summary>
		/// The compliance is checked only against the base, since the peak is not changed by this
		/// setter.
		/// </summary>
		protected void SetPulseBase(IQualifiedDouble value)
		{
			PwnxVParam x;
			x.outputMode = new Command<SourFuncModeVolt>(this.pwnxV.outputMode);
			x.shapePulse = new Command<SourFuncShapPuls>(this.pwnxV.shapePulse);
			x.modeFix = new Command<SourVoltModeFix>(this.pwnxV.modeFix);
			x.srcRanging = new Command<SourVoltRangAuto>(this.pwnxV.srcRanging);
			// 설정값에 대한 캐시는 필요하지 않음
			x.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
			x.srcRangingLlim.Buffer.Channel = this.pwnxV.srcRangingLlim.Buffer.Channel;
			x.imm = new Command<SourVoltImm>(this.pwnxV.imm);
			x.trig = new Command<SourVoltTrig>(this.pwnxV.trig);
			x.comp = new Command<SensCurrProt>(this.pwnxV.comp);

			this.SetPulseBaseInRange(value.Value);
			this.ConformPulseBaseToPulsePeak();
			this.ConformComplianceToPulseBase();
			// 펄스 타이밍 체크용 데이터 세팅
			this.SetPulseTimingCheckParams();
			this.OnPulseSet(x);
		}

		protected override SmuVsRanging CreateRangePredicate()
		{
			return new SmuVsAutoRanging();
		}

		/// <summary>
		/// Picks the range by the larger magnitude of the two levels, ignoring polarity; base -5 V
		/// with peak 3 V chooses the range for 5 V. If that lookup throws, the range for
		/// Traits.GetMaxVsFor(0.0) is used.
		/// </summary>
		private SmuVsRange PredicateVsRange(double pulseBase, double pulsePeak)
		{
			// 극성에 무관하게 범위를 결정.
			try { return this.Traits.GetVsRange(SmuVsRanging.VsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak))); }
			catch { return this.Traits.GetVsRange(SmuVsRanging.VsAuto, this.Traits.GetMaxVsFor(0.0)); }
		}

		/// <summary>
		/// The three settings live only in the command buffers; no other field holds them.
		/// </summary>
		private double PulseBaseSetting
		{
			get { return this.pwnxV.imm.Buffer.Source; }
			set { this.pwnxV.imm.Buffer.Source = value; }
		}

		private double PulsePeakSetting
		{
			get { return this.pwnxV.trig.Buffer.Source; }
			set { this.pwnxV.trig.Buffer.Source = value; }
		}

		private double ComplianceSetting
		{
			get { return this.pwnxV.comp.Buffer.Protection; }
			set { this.pwnxV.comp.Buffer.Protection = value; }
		}

		/// <summary>
		/// PulseSet fires only if outputMode, imm, trig or comp differ from the snapshot;
		/// shapePulse, modeFix and both ranging commands are not compared.
		/// </summary>
		private void OnPulseSet(PwnxVParam x)
		{
			if (PwnxParamBufferEquals(this.pwnxV, x))
			{
				return;
			}
			this.pulseSet(this, EventArgs.Empty);
		}

		private void SetPulseBaseInRange(double value)
		{
			// First clipped to the largest base allowed for a 0 A compliance, then rounded to the
			// resolution of the range chosen from base and peak together.
			this.PulseBaseSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVPulseBaseForICompliance(0.0));
			this.PulseBaseSetting = InstrumentalSetting.Qualify(this.PulseBaseSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
		} // SetPulseBaseInRange()

		/// <summary>
		/// The same two steps as SetPulseBaseInRange, applied to the peak.
		/// </summary>
		private void SetPulsePeakInRange(double value)
		{
			this.PulsePeakSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVPulsePeakForICompliance(0.0));
			this.PulsePeakSetting = InstrumentalSetting.Qualify(this.PulsePeakSetting, this.PredicateVsRange(this.PulseBaseSetting, this.PulsePeakSetting).Resolution).Value;
		} // SetPulsePeakInRange()

		private void ConformPulseBaseToPulsePeak()
		{
			// The peak decides how large the base may be; the sign correction below runs on the
			// clipped value.
			this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxVPulseBaseForVPulsePeak(this.PulsePeakSetting));
			// 펄스 바이어스와 펄스 피크에 대한 극성이 반대일 때,
			// 펄스 바이어스를 펄스 피크에 대한 부호로 정정.
			if (this.PulseBaseSetting * this.PulsePeakSetting < 0 && Math.Abs(InstrumentalSetting.AbsMax(this.PulseBaseSetting, this.PulsePeakSetting)) > this.Traits.MaxBipolarPulsedVs)
			{
				// With peak 30 V and base -10 V the product is negative; if 30 V exceeds
				// MaxBipolarPulsedVs, the base becomes +10 V and keeps its magnitude.
				this.PulseBaseSetting *= -1.0;
			}
		} // ConformPulseBaseToPulsePeak()

		/// <summary>
		/// Each compliance clip is followed by SetImRange so the current range follows the new
		/// limit.
		/// </summary>
		private void ConformComplianceToPulseBase()
		{
			this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIComplianceForVPulseBase(this.PulseBaseSetting));
			SetImRange(this.ComplianceSetting);
		} // ConformComplianceToPulseBase()

		private void ConformComplianceToPulsePeak()
		{
			this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIComplianceForVPulsePeak(this.PulsePeakSetting));
			SetImRange(this.ComplianceSetting);
		} // ConformComplianceToPulsePeak()

		private void SetComplianceInRange(double value)
		{
			// Clipped twice, against the largest compliance at 0 V base and at 0 V peak, so the
			// tighter of the two wins.
			this.ComplianceSetting = InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIComplianceForVPulseBase(0.0)), this.Traits.GetMaxIComplianceForVPulsePeak(0.0));
			SetImRange(this.ComplianceSetting);
		} // SetComplianceInRange()

		private void ConformPulseBaseToCompliance()
		{
			this.PulseBaseSetting = InstrumentalSetting.AbsClip(this.PulseBaseSetting, this.Traits.GetMaxVPulseBaseForICompliance(this.ComplianceSetting));
		} // ConformPulseBaseToCompliance()

		private void ConformPulsePeakToCompliance()
		{
			this.PulsePeakSetting = InstrumentalSetting.AbsClip(this.PulsePeakSetting, this.Traits.GetMaxVPulsePeakForICompliance(this.ComplianceSetting));
		} // ConformPulsePeakToCompliance()

		private bool PwnxParamBufferEquals(PwnxVParam srcX, PwnxVParam srcY)
		{
			return
			srcX.outputMode.BufferEquals(srcY.outputMode) &&
			srcX.imm.BufferEquals(srcY.imm) &&
			srcX.trig.BufferEquals(srcY.trig) &&
			srcX.comp.BufferEquals(srcY.comp);
		} // PwnxParamBufferEquals()


		/// <summary>
		/// Because this is a struct, assigning it copies the eight references and not the commands,
		/// which is why the setters build new Command objects for their snapshots.
		/// </summary>
		private struct PwnxVParam
		{
			public Command<SourFuncModeVolt> outputMode;
			public Command<SourFuncShapPuls> shapePulse;
			public Command<SourVoltModeFix> modeFix;
			public Command<SourVoltRangAuto> srcRanging;
			public Command<SourVoltRangAutoLlimMin> srcRangingLlim;
			public Command<SourVoltImm> imm;
			public Command<SourVoltTrig> trig;
			public Command<SensCurrProt> comp;
		}
		private PwnxVParam pwnxV;
		private EventHandler pulseSet;

		// 전압/전류 false alarm Fix
		public override bool IsHighVoltage
		{
			// Either level strictly above 42 V counts; a level of exactly 42 V does not.
			get { return Math.Abs(this.pwnxV.imm.Buffer.Source) > 42.0 || Math.Abs(this.pwnxV.trig.Buffer.Source) > 42.0; }
		} // IsHighVoltage

		// 펄스 타이밍 체크용 멤버 변수
		private int iFrameIndex;
		private int iSlotNum;
		/// <summary>
		/// Sends base, peak (as the start value) and compliance to the shared
		/// PulseTimingCheckParams instance, keyed by frame and slot; each setter calls this before
		/// OnPulseSet.
		/// </summary>
		private void SetPulseTimingCheckParams()
		{
			PulseTimingCheckParams.Inst().SetPulseBaseValue(iFrameIndex, iSlotNum, PulseBaseSetting);
			PulseTimingCheckParams.Inst().SetStartValue(iFrameIndex, iSlotNum, PulsePeakSetting);
			PulseTimingCheckParams.Inst().SetPulseComplianceValue(iFrameIndex, iSlotNum, ComplianceSetting);
		}
	} // class
} // namespace
