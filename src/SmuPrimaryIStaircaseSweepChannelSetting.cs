/*
 * Configures one SMU channel as the primary current-source staircase sweep, using two sets of nine
 * instrument commands. wnxI holds the start, stop and voltage compliance that the setters write.
 * interlaced holds the copy that is emitted when sweeps are interlaced or duplexed. The setters
 * clip and quantize values against Traits limits and keep compliance, start and stop consistent
 * with each other. CollectSetting reads the stepping predicate's interlacing, duplex and gain on
 * each call, then decides which set to append, rebuilding or gain-scaling interlaced as needed.
 * Recover and IsHighVoltage read interlaced, so they see whatever CollectSetting last left there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
    using Agilent.B1500.DataModels;

    public class SmuPrimaryIStaircaseSweepChannelSetting : SmuPrimaryISweepChannelSetting
    {
        /// <summary>
        /// User-facing settings: the nine commands whose buffers StartSetting, StopSetting and
        /// ComplianceSetting read and write.
        /// </summary>
        private WnxIParam wnxI;

        /// <summary>
        /// Commands emitted when interlacing or duplexing applies. CollectSetting rebuilds them
        /// from wnxI or scales them by the gain, and Recover and IsHighVoltage read them.
        /// </summary>
        private WnxIParam interlaced;

        public SmuPrimaryIStaircaseSweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
            : base(context, smu, stepping)
        {
            // All nine commands must be created before the chained channel assignment below,
            // because the struct's fields start out null.
            this.wnxI = new WnxIParam();
            this.wnxI.outputMode = new Command<SourFuncModeCurr>();
            this.wnxI.shapeDC = new Command<SourFuncShapDC>();
            this.wnxI.modeSweep = new Command<SourCurrModeSwe>();
            this.wnxI.srcRanging = new Command<SourCurrRangAuto>();
            this.wnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.wnxI.imm = new Command<SourCurrImm>();
            this.wnxI.start = new Command<SourCurrStar>();
            this.wnxI.stop = new Command<SourCurrStop>();
            this.wnxI.comp = new Command<SensVoltProt>();
            // The chained assignment gives every command the same channel, so all nine address
            // this SMU.
            this.wnxI.outputMode.Buffer.Channel =
            this.wnxI.shapeDC.Buffer.Channel =
            this.wnxI.modeSweep.Buffer.Channel =
            this.wnxI.srcRanging.Buffer.Channel =
            this.wnxI.srcRangingLlim.Buffer.Channel =
            this.wnxI.imm.Buffer.Channel =
            this.wnxI.start.Buffer.Channel =
            this.wnxI.stop.Buffer.Channel =
            this.wnxI.comp.Buffer.Channel = smu.Channel;
            // The sweep starts at zero for immediate level, start and stop, with a protection of
            // 1.0, until the setters change these values.
            this.wnxI.imm.Buffer.Source = 0;
            this.wnxI.start.Buffer.Start = 0;
            this.wnxI.stop.Buffer.Stop = 0;
            this.wnxI.comp.Buffer.Protection = 1.0;
            // Derives the voltage-measure range from the initial compliance of 1.0.
            SetVmRange(ComplianceSetting);
            // interlaced starts as copies of wnxI. Its srcRangingLlim is a fresh command that
            // carries only the channel, the same pattern used at every rebuild.
            this.interlaced = new WnxIParam();
            this.interlaced.outputMode = new Command<SourFuncModeCurr>(this.wnxI.outputMode);
            this.interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxI.shapeDC);
            this.interlaced.modeSweep = new Command<SourCurrModeSwe>(this.wnxI.modeSweep);
            this.interlaced.srcRanging = new Command<SourCurrRangAuto>(this.wnxI.srcRanging);
            this.interlaced.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.interlaced.srcRangingLlim.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel;
            this.interlaced.imm = new Command<SourCurrImm>(this.wnxI.imm);
            this.interlaced.start = new Command<SourCurrStar>(this.wnxI.start);
            this.interlaced.stop = new Command<SourCurrStop>(this.wnxI.stop);
            this.interlaced.comp = new Command<SensVoltProt>(this.wnxI.comp);
            // Records in the shared PulseTimingCheckParams instance that this channel's frame and
            // slot are not pulsed.
            PulseTimingCheckParams.Inst().SetIsPulse(0, smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);
        }

        /// <summary>
        /// Builds the commands from scratch on the channel of x's unit, then hands both instances
        /// to Adopt.
        /// </summary>
        public SmuPrimaryIStaircaseSweepChannelSetting(SmuPrimaryISweepChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            this.wnxI = new WnxIParam();
            this.wnxI.outputMode = new Command<SourFuncModeCurr>();
            this.wnxI.shapeDC = new Command<SourFuncShapDC>();
            this.wnxI.modeSweep = new Command<SourCurrModeSwe>();
            this.wnxI.srcRanging = new Command<SourCurrRangAuto>();
            this.wnxI.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.wnxI.imm = new Command<SourCurrImm>();
            this.wnxI.start = new Command<SourCurrStar>();
            this.wnxI.stop = new Command<SourCurrStop>();
            this.wnxI.comp = new Command<SensVoltProt>();
            // The channel comes from the source setting's unit instead of a passed Smu.
            this.wnxI.outputMode.Buffer.Channel =
            this.wnxI.shapeDC.Buffer.Channel =
            this.wnxI.modeSweep.Buffer.Channel =
            this.wnxI.srcRanging.Buffer.Channel =
            this.wnxI.srcRangingLlim.Buffer.Channel =
            this.wnxI.imm.Buffer.Channel =
            this.wnxI.start.Buffer.Channel =
            this.wnxI.stop.Buffer.Channel =
            this.wnxI.comp.Buffer.Channel = GetUnit(x).Channel;
            this.wnxI.imm.Buffer.Source = 0;
            this.wnxI.start.Buffer.Start = 0;
            this.wnxI.stop.Buffer.Stop = 0;
            this.wnxI.comp.Buffer.Protection = 1.0;
            this.interlaced = new WnxIParam();
            this.interlaced.outputMode = new Command<SourFuncModeCurr>(this.wnxI.outputMode);
            this.interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxI.shapeDC);
            this.interlaced.modeSweep = new Command<SourCurrModeSwe>(this.wnxI.modeSweep);
            this.interlaced.srcRanging = new Command<SourCurrRangAuto>(this.wnxI.srcRanging);
            this.interlaced.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            this.interlaced.srcRangingLlim.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel;
            this.interlaced.imm = new Command<SourCurrImm>(this.wnxI.imm);
            this.interlaced.start = new Command<SourCurrStar>(this.wnxI.start);
            this.interlaced.stop = new Command<SourCurrStop>(this.wnxI.stop);
            this.interlaced.comp = new Command<SensVoltProt>(this.wnxI.comp);
            PulseTimingCheckParams.Inst().SetIsPulse(0, GetUnit(x).Channel.FrameIndex, GetUnit(x).Channel.SlotNumber, false);
            // Runs last, so both command sets already exist when Adopt is called.
            Adopt(this, x);
        }

        /// <summary>
        /// Groups the nine commands of one current-sweep setup. Because this is a struct, assigning
        /// it copies the references to the commands, not the commands themselves.
        /// </summary>
        struct WnxIParam
        {
            public Command<SourFuncModeCurr> outputMode;

            public Command<SourFuncShapDC> shapeDC;

            public Command<SourCurrModeSwe> modeSweep;

            public Command<SourCurrRangAuto> srcRanging;

            public Command<SourCurrRangAutoLlimMin> srcRangingLlim;

            public Command<SourCurrImm> imm;

            public Command<SourCurrStar> start;

            public Command<SourCurrStop> stop;

            public Command<SensVoltProt> comp;
        }

        /// <summary>
        /// Appends the nine commands in the field order of WnxIParam, which is the order in which
        /// they reach the command list.
        /// </summary>
        void CommandsAddWnx(List<ICommandCache> commands, WnxIParam wnx)
        {
            commands.Add(wnx.outputMode);
            commands.Add(wnx.shapeDC);
            commands.Add(wnx.modeSweep);
            commands.Add(wnx.srcRanging);
            commands.Add(wnx.srcRangingLlim);
            commands.Add(wnx.imm);
            commands.Add(wnx.start);
            commands.Add(wnx.stop);
            commands.Add(wnx.comp);
        }

        /// <summary>
        /// Chooses per pass whether wnxI or interlaced goes out, and keeps interlaced consistent
        /// with wnxI and the gain before it is appended.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);
            // Decode Settings.
            var op = stepping.PredicateSweepSetting();
            // il carries the interlace count and current index, du the duplex count and index, and
            // gm the gain applied to start and stop.
            var il = op.Interlacing;
            var du = op.Duplex;
            var gm = op.Gain;
            // wnxI itself is sent when there is exactly one interlace and one duplex pass (product
            // 1), or when some wnxI command is not cached while the duplex index is 0. Example:
            // il.Count 2, du.Count 1, all cached gives TestDuplexStillness true, so control goes
            // to else.
            if (il.Count * du.Count == 1 || !TestDuplexStillness(this.wnxI, du))
            {
                // interlaced is resynchronized only when one of the five compared buffers differs,
                // and each wnxI command is passed through ClearCache before being copied.
                if (!WnxParamBufferEquals(this.wnxI, interlaced))
                {
                    interlaced.outputMode = new Command<SourFuncModeCurr>(this.wnxI.outputMode.ClearCache());
                    interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxI.shapeDC.ClearCache());
                    interlaced.modeSweep = new Command<SourCurrModeSwe>(this.wnxI.modeSweep.ClearCache());
                    interlaced.srcRanging = new Command<SourCurrRangAuto>(this.wnxI.srcRanging.ClearCache());
                    interlaced.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
                    interlaced.srcRangingLlim.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel;
                    interlaced.imm = new Command<SourCurrImm>(this.wnxI.imm.ClearCache());
                    interlaced.start = new Command<SourCurrStar>(this.wnxI.start.ClearCache());
                    interlaced.stop = new Command<SourCurrStop>(this.wnxI.stop.ClearCache());
                    interlaced.comp = new Command<SensVoltProt>(this.wnxI.comp.ClearCache());
                }
                // On this path wnxI, not interlaced, is what goes out.
                CommandsAddWnx(commands, this.wnxI);
            }
            else
            {
                if (il.Index == 0)
                {
                    // With a single duplex pass, interlaced becomes an unscaled copy of wnxI,
                    // rebuilt only if the compared buffers differ.
                    if (du.Count == 1)
                    {
                        if (!WnxParamBufferEquals(interlaced, this.wnxI))
                        {
                            interlaced = new WnxIParam();
                            interlaced.outputMode = new Command<SourFuncModeCurr>(this.wnxI.outputMode);
                            interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxI.shapeDC);
                            interlaced.modeSweep = new Command<SourCurrModeSwe>(this.wnxI.modeSweep);
                            interlaced.srcRanging = new Command<SourCurrRangAuto>(this.wnxI.srcRanging);
                            interlaced.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
                            interlaced.srcRangingLlim.Buffer.Channel = this.wnxI.srcRangingLlim.Buffer.Channel;
                            interlaced.imm = new Command<SourCurrImm>(this.wnxI.imm);
                            interlaced.start = new Command<SourCurrStar>(this.wnxI.start);
                            interlaced.stop = new Command<SourCurrStop>(this.wnxI.stop);
                            interlaced.comp = new Command<SensVoltProt>(this.wnxI.comp);
                        }
                    }
                    else
                    {
                        // With several duplex passes, interlaced becomes wnxI with start, stop and
                        // immediate level multiplied by gm. Example: gm 2, start 1e-3 and stop
                        // 5e-3 give 2e-3 and 1e-2.
                        interlaced = Magnify(this.wnxI, gm);
                    }
                    CommandsAddWnx(commands, interlaced);
                }
                else
                {
                    // Later interlace passes keep the existing interlaced commands and rewrite
                    // only start, stop and immediate level. The gain-scaled values are adjusted by
                    // PredicateInterlacedRange, then snapped to the resolution of the range that
                    // PredicateIsRange picks.
                    double start = gm * this.wnxI.start.Buffer.Start;
                    double stop = gm * this.wnxI.stop.Buffer.Stop;
                    PredicateInterlacedRange(ref start, ref stop);
                    this.interlaced.start.Buffer.Start = InstrumentalSetting.Qualify(start, PredicateIsRange(start).Resolution).Value;
                    // The immediate level follows the qualified start, so it equals the first
                    // sweep point.
                    this.interlaced.imm.Buffer.Source = interlaced.start.Buffer.Start;
                    this.interlaced.stop.Buffer.Stop = InstrumentalSetting.Qualify(stop, PredicateIsRange(stop).Resolution).Value;
                    CommandsAddWnx(commands, interlaced);
                }
            }
        }

        /// <summary>
        /// Reports the range of the current interlace pass as gain-scaled start and stop. For an
        /// index above 0, it applies the same adjustment and quantization as CollectSetting. For
        /// index 0, the values are scaled but not quantized.
        /// </summary>
        protected override void PredicateInterlacedSweepRange(out double start, out double stop)
        {
            var op = stepping.PredicateSweepSetting();
            double gm = op.Gain;
            start = gm * this.wnxI.start.Buffer.Start;
            stop = gm * this.wnxI.stop.Buffer.Stop;
            if (op.Interlacing.Index > 0)
            {
                PredicateInterlacedRange(ref start, ref stop);
                start = InstrumentalSetting.Qualify(start, PredicateIsRange(start).Resolution).Value;
                stop = InstrumentalSetting.Qualify(stop, PredicateIsRange(stop).Resolution).Value;
            }
        }

        /// <summary>
        /// Holds when all nine wnxI commands are cached or the duplex index is nonzero.
        /// </summary>
        protected override bool TestSettingStillness()
        {
            return TestDuplexStillness(this.wnxI, stepping.PredicateSweepSetting().Duplex);
        }

        /// <summary>
        /// Moves the setting to another unit: it rechannels wnxI, then re-clips power compliance,
        /// compliance, start and stop against Traits limits. The conform steps run after the
        /// setters, so they see values that are already limited.
        /// </summary>
        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);
            this.wnxI.outputMode.Buffer.Channel =
            this.wnxI.shapeDC.Buffer.Channel =
            this.wnxI.modeSweep.Buffer.Channel =
            this.wnxI.srcRanging.Buffer.Channel =
            this.wnxI.srcRangingLlim.Buffer.Channel =
            this.wnxI.imm.Buffer.Channel =
            this.wnxI.start.Buffer.Channel =
            this.wnxI.stop.Buffer.Channel =
            this.wnxI.comp.Buffer.Channel = unit.Channel;
            this.SetPowerComplianceInRange(this.PowerComplianceSetting);
            this.SetComplianceInRange(this.ComplianceSetting);
            this.SetStartInRange(this.StartSetting);
            this.SetStopInRange(this.StopSetting);
            this.ConformComplianceToStart();
            this.ConformComplianceToStop();
            this.ConformComplianceToSweepPolarity();
        }

        /// <summary>
        /// The output order is fixed at 1, and SetOutputOrder ignores writes.
        /// </summary>
        protected override int GetOutputOrder()
        {
            return 1;
        }

        protected override void SetOutputOrder(int value)
        {
        }
        /// <summary>
        /// Sweep ranging is always auto; the setter ignores writes, and GetSweepRanges offers only
        /// that choice.
        /// </summary>
        protected override IDescriptor GetSweepRange()
        {
            return SmuIsRanging.IsAuto;
        }

        protected override void SetSweepRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetSweepRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuIsRanging.IsAuto.Name);
        }

        /// <summary>
        /// Start is reported quantized to the resolution of the range that PredicateIsRange picks.
        /// </summary>
        protected override IQualifiedDouble GetStart()
        {
            return InstrumentalSetting.Qualify(StartSetting, PredicateIsRange(StartSetting).Resolution);
        }

        /// <summary>
        /// Clips and quantizes the start, then brings compliance within what the new start allows.
        /// </summary>
        protected override void SetStart(IQualifiedDouble value)
        {
            SetStartInRange(value.Value);
            this.ConformComplianceToStart();
            this.ConformComplianceToSweepPolarity();
        }

        protected override IQualifiedDouble[] GetStarts()
        {
            return Traits.GetTypicalISources();
        }

        protected override IQualifiedDouble GetStop()
        {
            return InstrumentalSetting.Qualify(StopSetting, PredicateIsRange(StopSetting).Resolution);
        }

        /// <summary>
        /// Same sequence as SetStart, applied to stop.
        /// </summary>
        protected override void SetStop(IQualifiedDouble value)
        {
            SetStopInRange(value.Value);
            this.ConformComplianceToStop();
            this.ConformComplianceToSweepPolarity();
        }

        protected override IQualifiedDouble[] GetStops()
        {
            return Traits.GetTypicalISources();
        }

        protected override IQualifiedDouble CreateAutoRangingStep()
        {
            return Traits.CreateAutoRangingIsValue(0);
        }

        /// <summary>
        /// Builds count steps of the current resolution. Example: resolution r and count 4 give 4r,
        /// qualified at r. In a linear sweep, PredicateIsRange ignores its argument, so r follows
        /// max(|start|, |stop|).
        /// </summary>
        protected override IQualifiedDouble CreateSource(int count)
        {
            double resolution = PredicateIsRange(0).Resolution;
            return InstrumentalSetting.Qualify(resolution * count, resolution);
        }

        /// <summary>
        /// The compliance range is always VmAuto, and the setter ignores writes.
        /// </summary>
        protected override IDescriptor GetComplianceRange()
        {
            return SmuVmRanging.VmAuto;
        }

        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        protected override IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(SmuVmRanging.VmAuto.Name);
        }

        /// <summary>
        /// Compliance is reported as an auto-ranged voltage value.
        /// </summary>
        protected override IQualifiedDouble GetCompliance()
        {
            return Traits.CreateAutoRangingVsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// The order matters. Compliance is clipped first, then start and stop are limited to what
        /// it allows, and ArrangeSweepPolarity resolves start and stop values of opposite sign
        /// last.
        /// </summary>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            SetComplianceInRange(value.Value);
            this.ConformStartToCompliance();
            this.ConformStopToCompliance();
            this.ArrangeSweepPolarity();
        }

        protected override IQualifiedDouble[] GetCompliances()
        {
            return Traits.GetTypicalVCompliances();
        }

        /// <summary>
        /// Because PowerComplianceSetting has no storage, this always wraps 0.
        /// </summary>
        protected override IQualifiedDouble GetPowerCompliance()
        {
            return Unit.CreatePwrCmp(this.PowerComplianceSetting);
        }

        /// <summary>
        /// Clipping the power compliance has no lasting effect here, but the conform calls still
        /// re-limit compliance against start and stop.
        /// </summary>
        protected override void SetPowerCompliance(IQualifiedDouble value)
        {
            this.SetPowerComplianceInRange(value.Value);
            this.ConformComplianceToStart();
            this.ConformComplianceToStop();
            this.ConformComplianceToSweepPolarity();
        }

        protected override IQualifiedDouble[] GetPowerCompliances()
        {
            return Traits.GetTypicalPowerCompliances();
        }

        protected override double GetStartSetting()
        {
            return StartSetting;
        }

        protected override double GetStopSetting()
        {
            return StopSetting;
        }

        protected override double GetComplianceSetting()
        {
            return ComplianceSetting;
        }

        /// <summary>
        /// Writing start also sets the immediate source level, which keeps the two equal.
        /// </summary>
        double StartSetting { get { return this.wnxI.start.Buffer.Start; } set { this.wnxI.start.Buffer.Start = this.wnxI.imm.Buffer.Source = value; } }

        double StopSetting { get { return this.wnxI.stop.Buffer.Stop; } set { this.wnxI.stop.Buffer.Stop = value; } }

        double ComplianceSetting { get { return wnxI.comp.Buffer.Protection; } set { wnxI.comp.Buffer.Protection = value; } }

        /// <summary>
        /// Always returns 0 and discards writes, so every PowerComplianceSetting == 0 branch below
        /// is taken.
        /// </summary>
        double PowerComplianceSetting { get { return 0; } set { } }

        protected override SmuIsRanging CreateRangePredicate()
        {
            return new SmuIsAutoRanging();
        }

        /// <summary>
        /// Picks the auto current range. For a log sweep, it uses the range for the given value;
        /// otherwise it uses the larger of |start| and |stop| and ignores the argument. Example: a
        /// linear sweep from -2e-3 to 1e-3 uses the range for 2e-3. If Traits throws, it falls back
        /// to the range for GetMaxIsFor(0).
        /// </summary>
        SmuIsRange PredicateIsRange(double value)
        {
            SmuIsRange isRange = null;
            try
            {
                isRange = stepping.PredicateSweepSetting().Mode is LogSweepMode ?
                          Traits.GetIsRange(SmuIsRanging.IsAuto, value) :
                          Traits.GetIsRange(SmuIsRanging.IsAuto, Math.Max(Math.Abs(StartSetting), Math.Abs(StopSetting)));
            }
            catch
            {
                isRange = Traits.GetIsRange(SmuIsRanging.IsAuto, Traits.GetMaxIsFor(0));
            }
            return isRange;
        }

        /// <summary>
        /// Clips |value| to GetMaxIsFor(0), then snaps it to the range resolution. The clipped
        /// value is stored first, so a linear sweep's range lookup already sees it.
        /// </summary>
        void SetStartInRange(double value)
        {
            this.StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIsFor(0));
            this.StartSetting = InstrumentalSetting.Qualify(this.StartSetting, this.PredicateIsRange(this.StartSetting).Resolution).Value;
        }

        /// <summary>
        /// Limits the compliance voltage to what GetMaxVsFor allows at the start current, then
        /// refreshes the Vm range to match.
        /// </summary>
        void ConformComplianceToStart()
        {
            if (this.PowerComplianceSetting == 0)
            {
                this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, Traits.GetMaxVsFor(this.StartSetting));
                SetVmRange(ComplianceSetting);
            }
        }

        void SetStopInRange(double value)
        {
            this.StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIsFor(0));
            this.StopSetting = InstrumentalSetting.Qualify(this.StopSetting, this.PredicateIsRange(this.StopSetting).Resolution).Value;
        }

        /// <summary>
        /// Same as ConformComplianceToStart, but limited by the stop current.
        /// </summary>
        void ConformComplianceToStop()
        {
            if (this.PowerComplianceSetting == 0)
            {
                this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, Traits.GetMaxVsFor(this.StopSetting));
                SetVmRange(ComplianceSetting);
            }
        }

        /// <summary>
        /// Clips |value| to GetMaxVsFor(0) and refreshes the Vm range.
        /// </summary>
        void SetComplianceInRange(double value)
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxVsFor(0));
            SetVmRange(ComplianceSetting);
        }

        /// <summary>
        /// Limits the start current to what the compliance voltage allows; unlike SetStartInRange,
        /// it does not re-quantize.
        /// </summary>
        void ConformStartToCompliance()
        {
            if (this.PowerComplianceSetting == 0)
            {
                this.StartSetting = InstrumentalSetting.AbsClip(this.StartSetting, Traits.GetMaxIsFor(this.ComplianceSetting));
            }
        }

        /// <summary>
        /// Same as ConformStartToCompliance, applied to stop.
        /// </summary>
        void ConformStopToCompliance()
        {
            if (this.PowerComplianceSetting == 0)
            {
                this.StopSetting = InstrumentalSetting.AbsClip(this.StopSetting, Traits.GetMaxIsFor(this.ComplianceSetting));
            }
        }

        void ConformComplianceToSweepPolarity()
        {
            double startSense = this.StartSetting;
            double stopSense = this.StopSetting;
        }

        /// <summary>
        /// Clipping to the range 0..0 always yields 0, which matches PowerComplianceSetting.
        /// </summary>
        void SetPowerComplianceInRange(double value)
        {
            this.PowerComplianceSetting = InstrumentalSetting.Clip(Math.Abs(value), 0, 0);
        }

        /// <summary>
        /// When start and stop have opposite signs, zeros the one with the smaller magnitude, so
        /// the sweep stays on one side of zero. Example: start -1e-3 and stop 5e-3 set start to 0.
        /// Equal magnitudes zero stop, and a product of 0 leaves both unchanged.
        /// </summary>
        void ArrangeSweepPolarity()
        {
            if (this.StartSetting * this.StopSetting < 0)
            {
                if (Math.Abs(this.StartSetting) < Math.Abs(this.StopSetting))
                {
                    this.StartSetting = 0;
                }
                else
                {
                    this.StopSetting = 0;
                }
            }
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true when all nine commands are
        /// cached, or whenever the duplex index is not 0, regardless of caching.
        /// </summary>
        static bool TestDuplexStillness(WnxIParam wnx, IIndexer duplex)
        {
            return wnx.outputMode.Cached && wnx.shapeDC.Cached && wnx.modeSweep.Cached
                && wnx.srcRanging.Cached && wnx.srcRangingLlim.Cached && wnx.imm.Cached
                && wnx.start.Cached && wnx.stop.Cached && wnx.comp.Cached
                || duplex.Index != 0;
        }

        /// <summary>
        /// Compares only the outputMode, imm, start, stop and comp buffers, so differences in the
        /// other four commands do not count.
        /// </summary>
        bool WnxParamBufferEquals(WnxIParam srcX, WnxIParam srcY)
        {
            return srcX.outputMode.BufferEquals(srcY.outputMode)
                    && srcX.imm.BufferEquals(srcY.imm)
                    && srcX.start.BufferEquals(srcY.start)
                    && srcX.stop.BufferEquals(srcY.stop)
                    && srcX.comp.BufferEquals(srcY.comp);
        }

        /// <summary>
        /// This copies every command, then scales start, stop and the immediate level by the gain.
        /// The immediate level is set equal to the scaled start. The scaled commands count as not
        /// sent, so each pass programs its own.
        /// </summary>
        static WnxIParam Magnify(WnxIParam wnx, double gain)
        {
            var magnified = new WnxIParam();
            magnified.outputMode = new Command<SourFuncModeCurr>(wnx.outputMode);
            magnified.shapeDC = new Command<SourFuncShapDC>(wnx.shapeDC);
            magnified.modeSweep = new Command<SourCurrModeSwe>(wnx.modeSweep);
            magnified.srcRanging = new Command<SourCurrRangAuto>(wnx.srcRanging);
            // srcRangingLlim is made fresh, with only the channel carried over.
            magnified.srcRangingLlim = new Command<SourCurrRangAutoLlimMin>();
            magnified.srcRangingLlim.Buffer.Channel = wnx.srcRangingLlim.Buffer.Channel;
            magnified.imm = new Command<SourCurrImm>(wnx.imm).ClearCache();
            magnified.start = new Command<SourCurrStar>(wnx.start).ClearCache();
            magnified.stop = new Command<SourCurrStop>(wnx.stop).ClearCache();
            magnified.comp = new Command<SensVoltProt>(wnx.comp);
            magnified.start.Buffer.Start = magnified.imm.Buffer.Source = wnx.start.Buffer.Start * gain;
            magnified.stop.Buffer.Stop = wnx.stop.Buffer.Stop * gain;
            return magnified;
        }

        /// <summary>
        /// Writes the interlaced immediate level straight to the unit for its frame, outside the
        /// command list, which returns the output to the sweep's first point.
        /// </summary>
        public override void Recover()
        {
            // Forcibly recover Zero-Start-Point.
            ICommand imm = interlaced.imm.Buffer;
            cuios[imm.Channel.FrameIndex].Write(imm);
        }

        /// <summary>
        /// Compares the magnitude of the interlaced compliance with 42. Example: a protection of
        /// -50 gives 50, so the result is true.
        /// </summary>
        public override bool IsHighVoltage { get { return Math.Abs(this.interlaced.comp.Buffer.Protection) > 42; } }
    }
}
