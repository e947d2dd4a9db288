/*
 * Configures one SMU channel as a pulsed voltage sweep source, keeping pulse base, start, stop and
 * current compliance in the buffers of nine cached instrument commands (pwnxV). Each value setter
 * snapshots those commands, clips the new value against limits from the pulsed traits, re-conforms
 * the dependent values, pushes start, stop and base to timing-checker entry 0, and raises PulseSet
 * only if a compared buffer changed. CollectSetting hands either pwnxV or a second set,
 * interlaced, to the command list. Interlaced holds the values prepared for interlaced or duplexed
 * passes, possibly scaled by the sweep gain, and IsHighVoltage reads it. Both constructors build
 * the same defaults and register the same timing-checker entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Bus.ServiceInterface;
using Intr = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
	/// <summary>
	/// Provides the configuration of a SMU in sweep mode as <see cref="IPrimaryVSweepSmu"/>.
	/// </summary>
	/// <remarks>For the instrument <see cref="Primitives.Smu"/> used as the channel unit type, 
	/// the class preserves its capability to provide an API of an instrument server 
	/// that runs on a physical instrument in order for client codes to configure a derived 
	/// object independently, though such the API is never exposed as it might cause a defect 
	/// against its inherent way of operation.</remarks>
	public class SmuPrimaryVPulseSweepChannelSetting : SmuPrimaryVSweepChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting {

		/// <summary>
		/// Represents default values of <see cref="SmuPrimaryVPulseSweepChannelSetting"/>.
		/// </summary>
		public new class Default : SmuPrimaryVSweepChannelSetting.Default {
			#region /* statics */
			/// <summary>
			/// The default value of <see cref="PulseBase"/>, 0V.
			/// </summary>
			public const double PulseBase = 0;
			#endregion
		}
		/// <summary>
		/// Groups the nine command caches of one pulsed V sweep program: output mode, pulse shape,
		/// sweep mode, auto ranging and its lower limit, pulse base (imm), start, stop and current
		/// protection (compliance).
		/// </summary>
		private struct PwnxVParam {
			public Command<Intr.SourFuncModeVolt> outputMode;
			public Command<Intr.SourFuncShapPuls> shapePulse;
			public Command<Intr.SourVoltModeSwe> modeSweep;
			public Command<Intr.SourVoltRangAuto> srcRanging;
			public Command<Intr.SourVoltRangAutoLlimMin> srcRangingLlim;
			public Command<Intr.SourVoltImm> imm;
			public Command<Intr.SourVoltStar> start;
			public Command<Intr.SourVoltStop> stop;
			public Command<Intr.SensCurrProt> comp;
		}
		/// <summary>
		/// Holds the values set through this object; PulseBaseSetting, StartSetting, StopSetting
		/// and ComplianceSetting read and write its buffers directly.
		/// </summary>
		PwnxVParam pwnxV;
		/// <summary>
		/// Command set emitted for interlaced or duplexed passes other than the primary one; its
		/// base, start and stop may be gain-scaled forms of pwnxV.
		/// </summary>
		PwnxVParam interlaced;
		/// <summary>
		/// Backing delegate for PulseSet, set to InstrumentalSetting.Fallback in both constructors
		/// so that OnPulseSet, which calls it without a null check, has something to invoke before
		/// any handler is added.
		/// </summary>
		EventHandler pulseSet;
		#region /* .ctors */
		/// <summary>
		/// Initializes a new instance of the <see cref="SmuPrimaryVPulseSweepChannelSetting"/> class with the specified arguments 
		///  that provides the primary-sweeping (ramping) V capability.
		/// </summary>
		/// <param name="context">The physical context to establish for emitting commands.</param>
		/// <param name="smu">The host channel unit.</param>
		/// <param name="stepping">The stepping predicate.</param>
		public SmuPrimaryVPulseSweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
			: base(context, smu, stepping) {
			//
			// to init the strut per CL
			//
			pwnxV = new PwnxVParam();
			// Each command gets its own buffer here, and then all nine are bound to the unit's
			// channel in one chained assignment.
			pwnxV.outputMode = new Command<Intr.SourFuncModeVolt>();
			pwnxV.shapePulse = new Command<Intr.SourFuncShapPuls>();
			pwnxV.modeSweep = new Command<Intr.SourVoltModeSwe>();
			pwnxV.srcRanging = new Command<Intr.SourVoltRangAuto>();
			pwnxV.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			pwnxV.imm = new Command<Intr.SourVoltImm>();
			pwnxV.start = new Command<Intr.SourVoltStar>();
			pwnxV.stop = new Command<Intr.SourVoltStop>();
			pwnxV.comp = new Command<Intr.SensCurrProt>();
			//
			// the range-predicate command caches also has to be assigned with the same context source as the parent.
			//
			pwnxV.outputMode.Buffer.Channel =
			pwnxV.shapePulse.Buffer.Channel =
			pwnxV.modeSweep.Buffer.Channel =
			pwnxV.srcRanging.Buffer.Channel =
			pwnxV.srcRangingLlim.Buffer.Channel =
			pwnxV.imm.Buffer.Channel =
			pwnxV.start.Buffer.Channel =
			pwnxV.stop.Buffer.Channel =
			pwnxV.comp.Buffer.Channel = smu.Channel;
			// Defaults are base at Default.PulseBase, start and stop at 0 and compliance 0.0001;
			// InitPulseTimingCheckParams writes the same numbers to the timing checker, so both
			// start out in agreement.
			pwnxV.imm.Buffer.Source = Default.PulseBase;
			pwnxV.start.Buffer.Start = 0;
			pwnxV.stop.Buffer.Stop = 0;
			pwnxV.comp.Buffer.Protection = 0.0001;
			//
			interlaced = new PwnxVParam();
			// Interlaced is built from pwnxV, so the first PwnxParamBufferEquals check in
			// CollectSetting finds the two sets equal.
			interlaced.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			interlaced.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			interlaced.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			interlaced.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			// The lower-limit command is not built from its pwnxV counterpart; only the channel is
			// carried over, and PwnxParamBufferEquals never compares this command.
			interlaced.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			interlaced.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			interlaced.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			interlaced.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			interlaced.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			interlaced.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			InitPulseTimingCheckParams(smu.Channel.FrameIndex, smu.Channel.SlotNumber);
			// Assigned only after every command exists, because later setters invoke pulseSet
			// directly.
			pulseSet = InstrumentalSetting.Fallback;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="SmuPrimaryVPulseSweepChannelSetting"/> class as cloned
		/// from the specified instance.
		/// </summary>
		/// <param name="x">The instance to be copied as a new clone.</param>
		public SmuPrimaryVPulseSweepChannelSetting(SmuPrimaryVSweepChannelSetting x)
			: base(Typesafe.ThrowForNull(x)) {
			//
			// exactly as the same constructor SmuPrimaryVPulseSweepChannelSetting(ISetupContext, Smu, ISmuSweepPredicate)
			//
			pwnxV = new PwnxVParam();
			// Same layout as the first constructor, except that the channel comes from the unit of
			// the instance being cloned.
			pwnxV.outputMode = new Command<Intr.SourFuncModeVolt>();
			pwnxV.shapePulse = new Command<Intr.SourFuncShapPuls>();
			pwnxV.modeSweep = new Command<Intr.SourVoltModeSwe>();
			pwnxV.srcRanging = new Command<Intr.SourVoltRangAuto>();
			pwnxV.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			pwnxV.imm = new Command<Intr.SourVoltImm>();
			pwnxV.start = new Command<Intr.SourVoltStar>();
			pwnxV.stop = new Command<Intr.SourVoltStop>();
			pwnxV.comp = new Command<Intr.SensCurrProt>();
			//
			pwnxV.outputMode.Buffer.Channel =
			pwnxV.shapePulse.Buffer.Channel =
			pwnxV.modeSweep.Buffer.Channel =
			pwnxV.srcRanging.Buffer.Channel =
			pwnxV.srcRangingLlim.Buffer.Channel =
			pwnxV.imm.Buffer.Channel =
			pwnxV.start.Buffer.Channel =
			pwnxV.stop.Buffer.Channel =
			pwnxV.comp.Buffer.Channel = ChannelSetting<Smu>.GetUnit(x).Channel;
			pwnxV.imm.Buffer.Source = Default.PulseBase;
			pwnxV.start.Buffer.Start = 0;
			pwnxV.stop.Buffer.Stop = 0;
			pwnxV.comp.Buffer.Protection = 0.0001;
			//
			interlaced = new PwnxVParam();
			interlaced.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			interlaced.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			interlaced.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			interlaced.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			interlaced.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			interlaced.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			interlaced.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			interlaced.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			interlaced.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			interlaced.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			InitPulseTimingCheckParams(ChannelSetting<Smu>.GetUnit(x).Channel.FrameIndex, ChannelSetting<Smu>.GetUnit(x).Channel.SlotNumber);
			pulseSet = InstrumentalSetting.Fallback;
			// Adopt runs last, once pwnxV, interlaced, pulseSet and the timing-checker entry are
			// in place, so anything it sets on this object lands on initialized commands.
			SmuPrimarySweepChannelSetting.Adopt(this, x);	// exclusive to the above constructor
		}
		// private function
		private void InitPulseTimingCheckParams(
			int iFrame, int iSlot) {
			// Every call targets entry 0 of the object returned by PulseTimingCheckParams.Inst(),
			// so each new instance overwrites what an earlier one stored there; the entry is
			// marked as pulsed and, with SetIsCurrent false, as voltage-sourced.
			PulseTimingCheckParams.Inst().SetIsPulse(0, iFrame, iSlot, true);
			PulseTimingCheckParams.Inst().SetIsCurrent(0, false);

			PulseTimingCheckParams.Inst().SetStartValue(0, 0);
			PulseTimingCheckParams.Inst().SetStopValue(0, 0);
			PulseTimingCheckParams.Inst().SetPulseComplianceValue(0, 0.0001);
			PulseTimingCheckParams.Inst().SetPulseBaseValue(0, Default.PulseBase);
		}
		#endregion
		#region ISmuPulseBaseSetting implemented
		/// <summary>
		/// Reading rounds the stored base to the resolution of the present range through
		/// GetPulseBase; writing goes through SetPulseBase, which clips, conforms and may raise
		/// PulseSet, and a null value throws before anything changes.
		/// </summary>
		IQualifiedDouble ISmuPulseBaseSetting.PulseBase {
			get { return GetPulseBase(); }
			set { SetPulseBase(Typesafe.ThrowForNull(value)); }
		}
		IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases {
			get { return Traits.GetTypicalVPulseBases(); }
		}
		#endregion
		#region ISmuPulseOutputSetting explicitly implemented
		/// <summary>
		/// Occurs when the setting has been performed.
		/// </summary>
		/// <remarks>This is an event for the implementation of the common availability for customers.</remarks>
		public event EventHandler PulseSet {
			// Handlers are combined with the Fallback delegate that pulseSet already holds.
			add { pulseSet += value; }
			remove { pulseSet -= value; }
		}
		Intr::SmuPulseTimingTraits ISmuPulseOutputSetting.Timing {
			// Timing is derived from the present compliance, so it changes whenever SetCompliance
			// or a conform step lowers ComplianceSetting.
			get { return Traits.GetPulseTimingForICompliance(ComplianceSetting).Value; }
		}
		#endregion
		#region /* cnd */
		protected override SmuTraits Traits {
			// A new PulsedSmuTraits wraps the base traits on every access, so every limit, range
			// and typical list used in this class comes from the pulsed traits.
			get { return new PulsedSmuTraits(base.Traits); }
		}
		/// <summary>
		/// Adds the nine commands in a fixed order: mode, shape, sweep mode, ranging, lower limit,
		/// base, start, stop, compliance.
		/// </summary>
		void CommandsAddPwnx(List<ICommandCache> commands, PwnxVParam wnx) {
			commands.Add(wnx.outputMode);
			commands.Add(wnx.shapePulse);
			commands.Add(wnx.modeSweep);
			commands.Add(wnx.srcRanging);
			commands.Add(wnx.srcRangingLlim);
			commands.Add(wnx.imm);
			commands.Add(wnx.start);
			commands.Add(wnx.stop);
			commands.Add(wnx.comp);
		}
		/// <summary>
		/// The base class collects its commands first; this method then chooses which pulse set to
		/// append for the current pass: the unscaled pwnxV, or interlaced, either refreshed from
		/// pwnxV or scaled by the sweep gain.
		/// </summary>
		protected override void CollectSetting(List<ICommandCache> commands) {
			base.CollectSetting(commands);
			//
			// ICL:ClarifyRangingType
			//
			ISweepSetting x = stepping.PredicateSweepSetting();
			IIndexer interlacing = x.Interlacing;
			IIndexer duplexing = x.Duplex;
			// The first branch runs when there is only one pass in total (interlace count times
			// duplex count is 1), or when the duplex index is 0 and at least one pwnxV command is
			// not cached; in every other case the interlaced set is emitted.
			double gain = x.Gain;
			//
			// as the clean interlacing and duplexing
			//
			if (interlacing.Count * duplexing.Count == 1
				|| !TestDuplexStillness(pwnxV, duplexing)) {
				//
				// as the primary one
				//
				if (!PwnxParamBufferEquals(pwnxV, interlaced)) {
					// Runs only when the buffers differ: ClearCache is called on each pwnxV
					// command and interlaced is rebuilt from them, so a later interlaced pass
					// starts from the new values.
					interlaced.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode.ClearCache());
					interlaced.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse.ClearCache());
					interlaced.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep.ClearCache());
					interlaced.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging.ClearCache());
					interlaced.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
					interlaced.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
					interlaced.srcRangingLlim.ClearCache();
					interlaced.imm = new Command<Intr.SourVoltImm>(pwnxV.imm.ClearCache());
					interlaced.start = new Command<Intr.SourVoltStar>(pwnxV.start.ClearCache());
					interlaced.stop = new Command<Intr.SourVoltStop>(pwnxV.stop.ClearCache());
					interlaced.comp = new Command<Intr.SensCurrProt>(pwnxV.comp.ClearCache());
				}
				// The primary pass always sends pwnxV and returns before any gain is applied.
				CommandsAddPwnx(commands, pwnxV);
				return;
			}
			//
			// in interlacing or duplexing
			//
			if (interlacing.Index == 0) {
				// With a single duplex, the first interlace uses interlaced rebuilt unscaled from
				// pwnxV, and the rebuild happens only if their buffers differ, so an unchanged set
				// keeps its cached state.
				if (duplexing.Count == 1) {
					if (!PwnxParamBufferEquals(interlaced, pwnxV)) {
						interlaced = new PwnxVParam();
						interlaced.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
						interlaced.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
						interlaced.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
						interlaced.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
						interlaced.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
						interlaced.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
						interlaced.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
						interlaced.start = new Command<Intr.SourVoltStar>(pwnxV.start);
						interlaced.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
						interlaced.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
					}
				} else {
					//
					// we do not assign PredicateInterlacedSweepRange here because it leaves unanticipated effect on VMA
					//
					interlaced = Magnify(pwnxV, gain);
				}
				// With several duplexes the first interlace emits Magnify(pwnxV, gain); for gain 2
				// with base 0.5, start 1 and stop 5 this gives 1, 2 and 10, neither clipped nor
				// rounded.
				CommandsAddPwnx(commands, interlaced);
			} else {
				//
				// in interlacing .Index > 0
				//
				double interlacedImm = gain * pwnxV.imm.Buffer.Source;
				double interlacedStart = gain * pwnxV.start.Buffer.Start;
				double interlacedStop = gain * pwnxV.stop.Buffer.Stop;
				PredicateInterlacedRange(ref interlacedStart, ref interlacedStop);
				// The base is rounded using the range for the larger-magnitude one of the adjusted
				// start and stop, while start and stop each use their own value; only the buffers
				// of the existing interlaced commands are written.
				interlaced.imm.Buffer.Source = InstrumentalSetting.Qualify(interlacedImm,
				    PredicateVsRange(interlacedImm, InstrumentalSetting.AbsMax(interlacedStart, interlacedStop)).Resolution).Value;
				interlaced.start.Buffer.Start = InstrumentalSetting.Qualify(interlacedStart, 
					PredicateVsRange(interlacedImm, interlacedStart).Resolution).Value;
				interlaced.stop.Buffer.Stop = InstrumentalSetting.Qualify(interlacedStop, 
					PredicateVsRange(interlacedImm, interlacedStop).Resolution).Value;

				CommandsAddPwnx(commands, interlaced);
			}
		}
		/// <summary>
		/// Reports the start and stop the next interlaced pass would use: pwnxV values times the
		/// gain, and for interlace indexes above 0 also passed through PredicateInterlacedRange and
		/// rounded to the range resolution.
		/// </summary>
		protected override void PredicateInterlacedSweepRange(out double start, out double stop) {
			ISweepSetting setting = stepping.PredicateSweepSetting();
			double gain = setting.Gain;
			start = gain * pwnxV.start.Buffer.Start;
			stop = gain * pwnxV.stop.Buffer.Stop;
			if (setting.Interlacing.Index > 0) {
				PredicateInterlacedRange(ref start, ref stop);
				double interlacedImm = pwnxV.imm.Buffer.Source;
				start = InstrumentalSetting.Qualify(start, PredicateVsRange(interlacedImm, start).Resolution).Value;
				stop = InstrumentalSetting.Qualify(stop, PredicateVsRange(interlacedImm, stop).Resolution).Value;
			}
		}
		/// <summary>
		/// Still when every pwnxV command is cached, and always when the current duplex index is
		/// not 0.
		/// </summary>
		protected override bool TestSettingStillness() {
			return TestDuplexStillness(pwnxV, stepping.PredicateSweepSetting().Duplex);
		}
		protected override void ConformToUnit(Smu unit) {
			// Base unit conformance runs first; then every command is rebound to the new unit's
			// channel before any value is clipped against the new unit's traits.
			base.ConformToUnit(unit);
			//
			// the caches also have to be reset with the context source.
			//
			pwnxV.outputMode.Buffer.Channel =
			pwnxV.shapePulse.Buffer.Channel =
			pwnxV.modeSweep.Buffer.Channel =
			pwnxV.srcRanging.Buffer.Channel =
			pwnxV.srcRangingLlim.Buffer.Channel =
			pwnxV.imm.Buffer.Channel =
			pwnxV.start.Buffer.Channel =
			pwnxV.stop.Buffer.Channel =
			pwnxV.comp.Buffer.Channel = unit.Channel;
			//
			PwnxVParam snapshot = new PwnxVParam();
			// The snapshot is taken after rebinding, so OnPulseSet compares only the effect of the
			// re-clamping below.
			snapshot.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			snapshot.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			snapshot.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			snapshot.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			snapshot.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			snapshot.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			snapshot.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			snapshot.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			snapshot.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			snapshot.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			SetPowerComplianceInRange(PowerComplianceSetting);
			SetComplianceInRange(ComplianceSetting);
			SetStartInRange(StartSetting);
			SetStopInRange(StopSetting);
			ArrangePulsePeakPolarity();
			SetPulseBaseInRange(PulseBaseSetting);
			ConformPulseBaseToStart();
			ConformPulseBaseToStop();
			ConformComplianceToStart();
			ConformComplianceToStop();
			//
			OnPulseSet(snapshot);
		}
		#endregion
		#region /* api */
		#region ISetupSetting members implemented
		/// <summary>
		/// Output order is fixed at 1, and SetOutputOrder discards any value.
		/// </summary>
		protected override int GetOutputOrder() { return 1; }
		protected override void SetOutputOrder(int value) { }
		protected override IDescriptor GetSweepRange() {
			// Only voltage auto ranging is offered, matching the single-entry set from
			// GetSweepRanges.
			return Intr.SmuVsRanging.VsAuto;
		}
		protected override void SetSweepRange(IDescriptor value) { 
			//
			// nop intentionally as the SMU uses the compliance range syndication
			//
		}
		protected override IDescriptorSet GetSweepRanges() {
			return InstrumentalSetting.CreateDescriptorSet(Intr.SmuVsRanging.VsAuto.Name);
		}
		protected override IQualifiedDouble GetStart() {
			// Start is rounded to the resolution of the range that PredicateVsRange selects.
			return InstrumentalSetting.Qualify(StartSetting,
				PredicateVsRange(PulseBaseSetting, StartSetting).Resolution);
		}
		protected override void SetStart(IQualifiedDouble value) {
			// Snapshot of pwnxV before the change; OnPulseSet compares against it at the end.
			PwnxVParam snapshot = new PwnxVParam();
			snapshot.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			snapshot.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			snapshot.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			snapshot.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			snapshot.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			snapshot.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			snapshot.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			snapshot.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			snapshot.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			snapshot.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			SetStartInRange(value.Value);
			ArrangePulsePeakPolarity();
			SetPulseBaseInRange(PulseBaseSetting);
			ConformPulseBaseToStart();
			ConformComplianceToPulseBase();
			ConformComplianceToStart();

			// Publishes the possibly clipped start, stop and base to timing-checker entry 0 before
			// the event.
			SetPulseTimingCheckSource();

			// Raised only if the output mode, base, start, stop or compliance buffer differs from
			// the snapshot.
			OnPulseSet(snapshot);
		}
		protected override IQualifiedDouble[] GetStarts() {
			return Traits.GetTypicalVPulsePeaks();
		}
		protected override IQualifiedDouble GetStop() {
			return InstrumentalSetting.Qualify(StopSetting,
				PredicateVsRange(PulseBaseSetting, StopSetting).Resolution);
		}
		protected override void SetStop(IQualifiedDouble value) {
			PwnxVParam snapshot = new PwnxVParam();
			snapshot.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			snapshot.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			snapshot.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			snapshot.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			snapshot.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			snapshot.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			snapshot.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			snapshot.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			snapshot.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			snapshot.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			SetStopInRange(value.Value);
			ArrangePulsePeakPolarity();
			SetPulseBaseInRange(PulseBaseSetting);
			ConformPulseBaseToStop();
			ConformComplianceToPulseBase();
			ConformComplianceToStop();
			
			SetPulseTimingCheckSource();
			
			OnPulseSet(snapshot);
		}
		protected override IQualifiedDouble[] GetStops() {
			return Traits.GetTypicalVPulsePeaks();
		}
		protected override IQualifiedDouble CreateAutoRangingStep() {
			return Traits.CreateAutoRangingVsValue(0);
		}
		/// <summary>
		/// Returns count steps of the resolution; with resolution 0.001 and count 5 the value is
		/// 0.005, qualified at that resolution.
		/// </summary>
		protected override IQualifiedDouble CreateSource(int count) {
			// PredicateVsRange ignores its arguments while PowerComplianceSetting is 0, so the
			// range comes from the stored base, start and stop.
			double resolution = PredicateVsRange(PulseBaseSetting, 0).Resolution;
			return InstrumentalSetting.Qualify(resolution * count, resolution);
		}
		protected override IDescriptor GetComplianceRange() {
			// Only current auto ranging is offered, and SetComplianceRange ignores its input.
			return Intr.SmuImRanging.ImAuto;
		}
		protected override void SetComplianceRange(IDescriptor value) { 
			//
			// nop intentionally because the App does not control this setting
			//
		}
		protected override IDescriptorSet GetComplianceRanges() {
			return InstrumentalSetting.CreateDescriptorSet(Intr.SmuImRanging.ImAuto.Name);
		}
		protected override IQualifiedDouble GetCompliance() {
			return Traits.CreateAutoRangingPulsedIsValue(ComplianceSetting);
		}
		/// <summary>
		/// A new compliance can shrink the sweep: the compliance is clipped first, then base, start
		/// and stop are clipped to what it allows.
		/// </summary>
		protected override void SetCompliance(IQualifiedDouble value) {
			PwnxVParam snapshot = new PwnxVParam();
			snapshot.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			snapshot.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			snapshot.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			snapshot.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			snapshot.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			snapshot.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			snapshot.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			snapshot.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			snapshot.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			snapshot.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			
			SetComplianceInRange(value.Value);
			ConformPulseBaseToCompliance();
			ConformStartToCompliance();
			ConformStopToCompliance();
			
			// The timing checker gets the compliance and the start, stop and base it may have
			// clipped.
			SetPulseTimingCheckSource();
			// The compliance is sent separately because SetPulseTimingCheckSource writes only
			// start, stop and base.
			PulseTimingCheckParams.Inst().SetPulseComplianceValue(0, ComplianceSetting);

			OnPulseSet(snapshot);
		}
		protected override IQualifiedDouble[] GetCompliances() {
			return Traits.GetTypicalPulsedICompliances();
		}
		protected override IQualifiedDouble GetPowerCompliance() {
			return SetupIntrinsic.CreatePwrCmp(Unit, PowerComplianceSetting);
		}
		/// <summary>
		/// Takes no snapshot and raises no PulseSet. SetPowerComplianceInRange has an empty body
		/// and PowerComplianceSetting always reads 0, so the only effect is re-conforming the
		/// compliance to start and stop.
		/// </summary>
		protected override void SetPowerCompliance(IQualifiedDouble value) {
			SetPowerComplianceInRange(value.Value);
			ConformComplianceToStart();
			ConformComplianceToStop();
		}
		protected override IQualifiedDouble[] GetPowerCompliances() {
			return Traits.GetTypicalPowerCompliances();
		}
		#endregion
		#region the exclusive class members
		protected IQualifiedDouble GetPulseBase() {
			// Rounds the base with the resolution of the range for the larger of |start| and
			// |stop|.
			return InstrumentalSetting.Qualify(PulseBaseSetting,
				PredicateVsRange(PulseBaseSetting,
					Math.Max(Math.Abs(StartSetting),
						Math.Abs(StopSetting))).Resolution);
		}
		/// <summary>
		/// Clips the base, conforms it to both peaks, then lowers the compliance if the new base
		/// requires it, before publishing and raising the event.
		/// </summary>
		protected void SetPulseBase(IQualifiedDouble value) {
			PwnxVParam snapshot = new PwnxVParam();
			snapshot.outputMode = new Command<Intr.SourFuncModeVolt>(pwnxV.outputMode);
			snapshot.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnxV.shapePulse);
			snapshot.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnxV.modeSweep);
			snapshot.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnxV.srcRanging);
			snapshot.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			snapshot.srcRangingLlim.Buffer.Channel = pwnxV.srcRangingLlim.Buffer.Channel;
			snapshot.imm = new Command<Intr.SourVoltImm>(pwnxV.imm);
			snapshot.start = new Command<Intr.SourVoltStar>(pwnxV.start);
			snapshot.stop = new Command<Intr.SourVoltStop>(pwnxV.stop);
			snapshot.comp = new Command<Intr.SensCurrProt>(pwnxV.comp);
			//
			SetPulseBaseInRange(value.Value);
			ConformPulseBaseToStart();
			ConformPulseBaseToStop();
			ConformComplianceToPulseBase();
			
			SetPulseTimingCheckSource();
			
			OnPulseSet(snapshot);
		}
		/// <summary>
		/// These overrides give the base class the raw stored values, without rounding.
		/// </summary>
		protected override double GetStartSetting() { return StartSetting; }
		protected override double GetStopSetting() { return StopSetting; }
		protected override double GetComplianceSetting() { return ComplianceSetting; }
		//
		protected override Intr::SmuVsRanging CreateRangePredicate() { 
			//
			// since there is no other choice rantionally
			//
			return new Intr::SmuVsAutoRanging();
		}
		//
		double PulseBaseSetting {
			// The pulse base lives in the buffer of the imm command.
			get { return pwnxV.imm.Buffer.Source; }
			set { pwnxV.imm.Buffer.Source = value; }
		}
		/// <summary>
		/// Public accessors return raw stored values, unlike GetStart and GetStop, which round to
		/// range resolution.
		/// </summary>
		public double getPulseBaseVal() { return PulseBaseSetting; }
		double StartSetting {
			get { return pwnxV.start.Buffer.Start; }
			set { pwnxV.start.Buffer.Start = value; }
		}
		public double getStartVal() { return StartSetting; }
		double StopSetting {
			get { return pwnxV.stop.Buffer.Stop; }
			set { pwnxV.stop.Buffer.Stop = value; }
		}
		public double getStopVal() { return StopSetting; }
		double ComplianceSetting {
			get { return pwnxV.comp.Buffer.Protection; }
			set { pwnxV.comp.Buffer.Protection = value; }
		}
		public double getComplianceVal() { return ComplianceSetting; }
		//
		double PowerComplianceSetting {
			// Fixed at 0 and the setter discards values, so every PowerComplianceSetting == 0
			// check in this class holds.
			get { return 0; } //  0W
			set {}
		}
		//
		/// <exception cref="InvalidOperationException">PulseSet is not subscribed.</exception>
		void OnPulseSet(PwnxVParam x) {
			// Compares against the snapshot taken before the change and raises PulseSet only on a
			// difference.
			if (PwnxParamBufferEquals(pwnxV, x)) return;
			pulseSet(this, EventArgs.Empty);
		}
		/// <summary>
		/// Picks the auto V range. Because PowerComplianceSetting is 0, the second branch always
		/// runs, using the largest magnitude among stored base, start and stop; for example, base
		/// 1, start -4 and stop 3 give 4. Any exception falls back to the range for the maximum
		/// voltage at Default.PulseBase.
		/// </summary>
		Intr::SmuVsRange PredicateVsRange(double pulseBase, double pulsePeak) {
			try {
				if (PowerComplianceSetting != 0)
					return Traits.GetVsRange(
						Intr::SmuVsRanging.VsAuto,
						Math.Max(Math.Abs(pulseBase),
							Math.Abs(pulsePeak)));
				else return Traits.GetVsRange(
						Intr::SmuVsRanging.VsAuto,
						Math.Max(Math.Abs(PulseBaseSetting),
							Math.Max(Math.Abs(StartSetting),
								Math.Abs(StopSetting))));
			} catch { return Traits.GetVsRange(Intr::SmuVsRanging.VsAuto,
					Traits.GetMaxVsFor(Default.PulseBase)); }
		
		}
		void SetPulseBaseInRange(double value) {
			// If start and stop have opposite signs (a product below 0), the base is limited to
			// MaxBipolarPulsedVs; otherwise it is limited to the base limit for compliance 0, and
			// the result is then rounded.
			PulseBaseSetting = InstrumentalSetting.AbsClip(value, 
				StartSetting * StopSetting < 0
				? Traits.MaxBipolarPulsedVs
				: Traits.GetMaxVPulseBaseForICompliance(0));
			PulseBaseSetting = InstrumentalSetting.Qualify(PulseBaseSetting,
				PredicateVsRange(PulseBaseSetting,
					Math.Max(Math.Abs(StartSetting),
						Math.Abs(StopSetting))).Resolution).Value;
		}
		void ConformPulseBaseTo(double pulsePeak) {
			// Clips the base to the limit for this peak, and negates it when base and peak have
			// opposite signs and the larger magnitude exceeds MaxBipolarPulsedVs; for example,
			// base -2 with peak 10 becomes 2 if 10 is above that maximum.
			PulseBaseSetting = InstrumentalSetting.AbsClip(
				PulseBaseSetting, Traits.GetMaxVPulseBaseForVPulsePeak(pulsePeak));
			if (PulseBaseSetting * pulsePeak < 0 && Math.Abs(InstrumentalSetting.AbsMax(PulseBaseSetting, pulsePeak)) > Traits.MaxBipolarPulsedVs)
				PulseBaseSetting *= -1;
		}
		void ConformComplianceTo(double pulsePeak) {
			//
			// by the given compliance range, it is regulated by the base only
			//
			ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxIComplianceForVPulsePeak(pulsePeak));
			SetImRange(ComplianceSetting);
		}
		void SetStartInRange(double value) {
			// The limit used here is the one for compliance 0, not the present compliance;
			// ConformStartToCompliance applies that later, and the value is then rounded.
			StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVPulsePeakForICompliance(0));
			StartSetting = InstrumentalSetting.Qualify(StartSetting,
				PredicateVsRange(PulseBaseSetting, StartSetting).Resolution).Value;
		}
		void ConformPulseBaseToStart() {
			ConformPulseBaseTo(StartSetting);
		}
		void ConformComplianceToStart() {
			if (PowerComplianceSetting == 0) { ConformComplianceTo(StartSetting); }
		}
		void SetStopInRange(double value) {
			StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVPulsePeakForICompliance(0));
			StopSetting = InstrumentalSetting.Qualify(StopSetting,
				PredicateVsRange(PulseBaseSetting, StopSetting).Resolution).Value;
		}
		void ConformPulseBaseToStop() {
			ConformPulseBaseTo(StopSetting);
		}
		void ConformComplianceToStop() {
			if (PowerComplianceSetting == 0) { ConformComplianceTo(StopSetting); }
		}
		void ConformComplianceToPulseBase() {
			// Lowers the compliance to the most the present base allows, then resets the current
			// range to match.
			ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxIComplianceForVPulseBase(PulseBaseSetting));
			SetImRange(ComplianceSetting);
		}
		void SetComplianceInRange(double value) {
			// Clipped twice, against the base and peak limits taken at Default.PulseBase, so this
			// bound ignores the present base and peaks; callers conform those afterwards.
			ComplianceSetting = InstrumentalSetting.AbsClip(
				InstrumentalSetting.AbsClip(value, Traits.GetMaxIComplianceForVPulseBase(Default.PulseBase)),
				Traits.GetMaxIComplianceForVPulsePeak(Default.PulseBase));
			SetImRange(ComplianceSetting);
		}
		void ConformPulseBaseToCompliance() {
			// Only clips the base magnitude; no rounding or polarity step follows.
			PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxVPulseBaseForICompliance(ComplianceSetting));
		}
		void ConformStartToCompliance() {
			// Clips the start magnitude to the largest peak the present compliance allows.
			if (PowerComplianceSetting == 0) { StartSetting = InstrumentalSetting.AbsClip(StartSetting, Traits.GetMaxVPulsePeakForICompliance(ComplianceSetting)); }
		}
		void ConformStopToCompliance() {
			if (PowerComplianceSetting == 0) { StopSetting = InstrumentalSetting.AbsClip(StopSetting, Traits.GetMaxVPulsePeakForICompliance(ComplianceSetting)); }
		}
		void SetPowerComplianceInRange(double value) {
		}
		void ArrangePulsePeakPolarity() {
			//
			// when the start and the stop are not the same polarity, it picks up the one which has the larget absolute value only.
			//
			if (StartSetting * StopSetting >= 0) return;
			// Example: start -3 and stop 8, with 8 above MaxBipolarPulsedVs; since |-3| < |8|,
			// start becomes 0, leaving a 0 to 8 sweep. Equal magnitudes zero the stop.
			if (Math.Abs(InstrumentalSetting.AbsMax(StartSetting, StopSetting)) <= Traits.MaxBipolarPulsedVs) return;
			if (Math.Abs(StartSetting) < Math.Abs(StopSetting))
				StartSetting = 0;
			else StopSetting = 0;
		}
		static bool TestDuplexStillness(PwnxVParam pwnx, IIndexer duplex) {
			// True when every one of the nine commands is cached, or whenever the duplex index is
			// not 0.
			return ((pwnx.outputMode.Cached
					&& pwnx.shapePulse.Cached
					&& pwnx.modeSweep.Cached
					&& pwnx.srcRanging.Cached
					&& pwnx.srcRangingLlim.Cached
					&& pwnx.imm.Cached
					&& pwnx.start.Cached
					&& pwnx.stop.Cached
					&& pwnx.comp.Cached) || duplex.Index != 0);
		}
		bool PwnxParamBufferEquals(PwnxVParam srcX, PwnxVParam srcY) {
			// Compares only output mode, base, start, stop and compliance, so a difference in
			// shape, sweep mode, ranging or lower limit neither raises PulseSet nor rebuilds
			// interlaced.
			return (
				srcX.outputMode.BufferEquals(srcY.outputMode)
				&& srcX.imm.BufferEquals(srcY.imm)
				&& srcX.start.BufferEquals(srcY.start)
				&& srcX.stop.BufferEquals(srcY.stop)
				&& srcX.comp.BufferEquals(srcY.comp));
		}
		/// <summary>
		/// Returns independent command copies with base, start and stop multiplied by gain. The
		/// input is left unchanged. The values are not clipped or rounded here. The scaled commands
		/// count as not sent, so each pass programs its own.
		/// </summary>
		static PwnxVParam Magnify(PwnxVParam pwnx, double gain) {
			// Shape, modes and ranging are built from the input unchanged, the lower limit gets
			// only the channel, and the compliance is not scaled.
			PwnxVParam pwnxWork = new PwnxVParam();
			pwnxWork.outputMode = new Command<Intr.SourFuncModeVolt>(pwnx.outputMode);
			pwnxWork.shapePulse = new Command<Intr.SourFuncShapPuls>(pwnx.shapePulse);
			pwnxWork.modeSweep = new Command<Intr.SourVoltModeSwe>(pwnx.modeSweep);
			pwnxWork.srcRanging = new Command<Intr.SourVoltRangAuto>(pwnx.srcRanging);
			pwnxWork.srcRangingLlim = new Command<Intr.SourVoltRangAutoLlimMin>();
			pwnxWork.srcRangingLlim.Buffer.Channel = pwnx.srcRangingLlim.Buffer.Channel;
			pwnxWork.imm = new Command<Intr.SourVoltImm>(pwnx.imm).ClearCache();
			pwnxWork.start = new Command<Intr.SourVoltStar>(pwnx.start).ClearCache();
			pwnxWork.stop = new Command<Intr.SourVoltStop>(pwnx.stop).ClearCache();
			pwnxWork.comp = new Command<Intr.SensCurrProt>(pwnx.comp);
			//
			pwnxWork.imm.Buffer.Source = pwnx.imm.Buffer.Source * gain;
			pwnxWork.start.Buffer.Start = pwnx.start.Buffer.Start * gain;
			pwnxWork.stop.Buffer.Stop = pwnx.stop.Buffer.Stop * gain;
			return pwnxWork;
		}
		#endregion
		#region IRecoverable implemented
		public override void Recover() { 
			//
			// no effect because the status, at the moment, is considered the same as the cached.
			//
		}
		#endregion

		public override bool IsHighVoltage{
			get {
				// Checks the interlaced set, the values last prepared for interlaced passes and
				// possibly gain-scaled, against a magnitude of 42.0 for base, start or stop.
				return Math.Abs(interlaced.imm.Buffer.Source) > 42.0
					|| Math.Abs(interlaced.start.Buffer.Start) > 42.0
					|| Math.Abs(interlaced.stop.Buffer.Stop) > 42.0;
			}
		}
		// New ABI for Pulse Timing Checker ---------------------------------------------------
		/// <summary>
		/// Setting pulse's none 0V source to PulctunTime
		/// </summary>
		private void SetPulseTimingCheckSource() {
			// Writes only the three voltages to entry 0; SetCompliance sends the compliance
			// itself.
			PulseTimingCheckParams.Inst().SetStartValue(0, StartSetting);
			PulseTimingCheckParams.Inst().SetStopValue(0, StopSetting);
			PulseTimingCheckParams.Inst().SetPulseBaseValue(0, PulseBaseSetting);
		}

		#endregion
	}
}
