namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using System.Collections.Generic;
    using DataModels = Agilent.B1500.DataModels;
    using EventHandler = System.EventHandler;
    using static System.Math;
    using I = Instrumentation.Models.TelbeTo.Intrinsics;
    using Instrumentation.Models.TelbeTo.Intrinsics;
    using P = Instrumentation.Models.TelbeTo.Primitives;
    using Si = Instrumentation.Models.TelbeTo.Primitives.SetupIntrinsic;
    using St = Instrumentation.Models.TelbeTo.Primitives.SmuTraits;

    /// <summary>
    /// Expresses the primary 2-terminal SMU setting in the I-Pulse sweep TRACER measurement.
    /// </summary>
    public class SmuPrimaryIPulseSweepChannelSetting : SmuPrimaryISweepChannelSetting,
                                                       ISmuPulseOutputSetting,
                                                       ISmuPulseBaseSetting
    {
        /// <summary>Initializes a new instance of the <see cref="SmuPrimaryIPulseSweepChannelSetting" /> class.</summary>
        /// <param name="context">Object that holds environment for the Test Method.</param>
        /// <param name="smu">The 2-terminal SMU.</param>
        /// <param name="stepping">The SMU sweep irrelevant to output setting.</param>
        public SmuPrimaryIPulseSweepChannelSetting(
            P.ISetupContext context, P.Smu smu, ISmuSweepPredicate stepping) : base(context, smu, stepping)
        {
            // Both constructors build the direct command set with a 0 A start and stop, the
            // default pulse base and a 1 V compliance, all on one channel.
            pwnxI = default(PwnxIParam);
            pwnxI.outputMode = new Command<I.SourFuncModeCurr>();
            pwnxI.shapePulse = new Command<I.SourFuncShapPuls>();
            pwnxI.modeSweep = new Command<I.SourCurrModeSwe>();
            pwnxI.srcRanging = new Command<I.SourCurrRangAuto>();
            pwnxI.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            pwnxI.imm = new Command<I.SourCurrImm>();
            pwnxI.start = new Command<I.SourCurrStar>();
            pwnxI.stop = new Command<I.SourCurrStop>();
            pwnxI.comp = new Command<I.SensVoltProt>();

            pwnxI.outputMode.Buffer.Channel =
            pwnxI.shapePulse.Buffer.Channel =
            pwnxI.modeSweep.Buffer.Channel =
            pwnxI.srcRanging.Buffer.Channel =
            pwnxI.srcRangingLlim.Buffer.Channel =
            pwnxI.imm.Buffer.Channel =
            pwnxI.start.Buffer.Channel =
            pwnxI.stop.Buffer.Channel =
            pwnxI.comp.Buffer.Channel = smu.Channel;
            // These values match the ones seeded into the shared pulse timing checks by
            // InitPulseTimingCheckParams; keep the two in step.
            pwnxI.imm.Buffer.Source = Default.PulseBase;
            pwnxI.start.Buffer.Start = 0.0;
            pwnxI.stop.Buffer.Stop = 0.0;
            pwnxI.comp.Buffer.Protection = 1.0;
            SetVmRange(ComplianceSetting);

            // The interlaced set starts as a copy of the direct set, so the first OnPulseSet
            // comparison sees no difference.
            interlaced = default(PwnxIParam);
            interlaced.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            interlaced.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            interlaced.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            interlaced.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            // The lower-limit command is never copied, unlike the others; only its channel is
            // taken from the direct set.
            interlaced.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            interlaced.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            interlaced.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            interlaced.start = new Command<I.SourCurrStar>(pwnxI.start);
            interlaced.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            interlaced.comp = new Command<I.SensVoltProt>(pwnxI.comp);
            
            InitPulseTimingCheckParams(smu.Channel.FrameIndex, smu.Channel.SlotNumber);

            // A fallback handler is installed so the pulseSet event can be raised without a null
            // check.
            pulseSet = InstrumentalSetting.Fallback;
        }

        #region Nested Types

        /// <summary>
        /// The default parameter of the <see cref="SmuPrimaryIPulseSweepChannelSetting" />.
        /// </summary>
        public new class Default : SmuPrimaryISweepChannelSetting.Default 
        {
            /// <summary>
            /// The default pulse base value [A].
            /// </summary>
            public new const double PulseBase = 0.0;
        }

        /// <summary>
        /// This is one complete set of source and compliance commands for the channel. One copy
        /// holds the direct setting and a second holds the gain-scaled interlaced setting.
        /// </summary>
        private struct PwnxIParam
        {
            public Command<I.SourFuncModeCurr> outputMode;
            public Command<I.SourFuncShapPuls> shapePulse;
            public Command<I.SourCurrModeSwe> modeSweep;
            public Command<I.SourCurrRangAuto> srcRanging;
            public Command<I.SourCurrRangAutoLlimMin> srcRangingLlim;
            public Command<I.SourCurrImm> imm;
            public Command<I.SourCurrStar> start;
            public Command<I.SourCurrStop> stop;
            public Command<I.SensVoltProt> comp;
        }

        #endregion

        #region Scheduler

        /// <summary>
        /// The pulse timing checks are held in a process-wide instance and written at index 0 only.
        /// Every instance of this class therefore shares that slot, and the last writer wins.
        /// </summary>
        void InitPulseTimingCheckParams(int iFrame, int iSlot)
        {
            PulseTimingCheckParams.Inst().SetIsPulse(0, iFrame, iSlot, true);

            PulseTimingCheckParams.Inst().SetIsCurrent(0, true);
            PulseTimingCheckParams.Inst().SetStartValue(0, 0.0);
            PulseTimingCheckParams.Inst().SetStopValue(0, 0.0);
            PulseTimingCheckParams.Inst().SetPulseComplianceValue(0, 1.0);
            PulseTimingCheckParams.Inst().SetPulseBaseValue(0, Default.PulseBase);
        }

        #endregion

        /// <summary>Initializes a new instance of the <see cref="SmuPrimaryIPulseSweepChannelSetting" /> class.</summary>
        /// <param name="x">Object to copy construct.</param>
        public SmuPrimaryIPulseSweepChannelSetting(SmuPrimaryISweepChannelSetting x) : base(x.ThrowForNull())
        {
            pwnxI = default(PwnxIParam);
            pwnxI.outputMode = new Command<I.SourFuncModeCurr>();
            pwnxI.shapePulse = new Command<I.SourFuncShapPuls>();
            pwnxI.modeSweep = new Command<I.SourCurrModeSwe>();
            pwnxI.srcRanging = new Command<I.SourCurrRangAuto>();
            pwnxI.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            pwnxI.imm = new Command<I.SourCurrImm>();
            pwnxI.start = new Command<I.SourCurrStar>();
            pwnxI.stop = new Command<I.SourCurrStop>();
            pwnxI.comp = new Command<I.SensVoltProt>();

            var unit = ChannelSetting<P.Smu>.GetUnit(x);
            pwnxI.outputMode.Buffer.Channel =
            pwnxI.shapePulse.Buffer.Channel =
            pwnxI.modeSweep.Buffer.Channel =
            pwnxI.srcRanging.Buffer.Channel =
            pwnxI.srcRangingLlim.Buffer.Channel =
            pwnxI.imm.Buffer.Channel =
            pwnxI.start.Buffer.Channel =
            pwnxI.stop.Buffer.Channel =
            pwnxI.comp.Buffer.Channel = unit.Channel;
            pwnxI.imm.Buffer.Source = Default.PulseBase;
            pwnxI.start.Buffer.Start = 0.0;
            pwnxI.stop.Buffer.Stop = 0.0;
            pwnxI.comp.Buffer.Protection = 1.0;

            interlaced = default(PwnxIParam);
            interlaced.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            interlaced.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            interlaced.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            interlaced.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            interlaced.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            interlaced.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            interlaced.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            interlaced.start = new Command<I.SourCurrStar>(pwnxI.start);
            interlaced.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            interlaced.comp = new Command<I.SensVoltProt>(pwnxI.comp);
            
            InitPulseTimingCheckParams(unit.Channel.FrameIndex, unit.Channel.SlotNumber);

            pulseSet = InstrumentalSetting.Fallback;

            // Adopt runs after the command buffers and the fallback handler are in place, so any
            // setter it calls finds a complete state.
            Adopt(this, x);
        }

        #region ISmuPulseSetting

        DataModels.IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            get { return GetPulseBase(); }
            set { SetPulseBase(value.ThrowForNull()); }
        }

        DataModels.IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        {
            get { return Traits.GetTypicalIPulseBases(); }
        }

        /// <summary>
        /// Add event handler for the PIV sweep settings change.
        /// </summary>
        public event EventHandler PulseSet
        {
            add {
                pulseSet += value;
            }
            remove {
                pulseSet -= value;
            }
        }

        Instrumentation.Models.TelbeTo.Intrinsics.SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            // Timing is chosen for the larger magnitude of start and stop. For example, start −0.3
            // A and stop 0.1 A use the 0.3 A peak.
            get { return Traits.GetPulseTimingForIPulsePeak(InstrumentalSetting.AbsMax(StartSetting, StopSetting)).Value; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Obtains the pulsed SMU traits.
        /// </summary>
        protected override St Traits
        {
            // A new traits wrapper is created on every access. Avoid calling it in tight loops.
            get { return new Instrumentation.Models.TelbeTo.Primitives.PulsedSmuTraits(base.Traits); }
        }

        /// <summary>
        /// The send order differs from the numbering in the trailing notes. The source range and
        /// its lower limit go before the immediate level, so the range is configured before the
        /// base level is applied.
        /// </summary>
        void CommandsAddPwnx(List<ICommandCache> commands, PwnxIParam wnx)
        {
            commands.Add(wnx.outputMode); //  0:SOUR:FUNC:MODE 
            commands.Add(wnx.shapePulse); //  1:SOUR:FUNC:SHAP 
            commands.Add(wnx.modeSweep); //  2:SOUR:CURR:MODE 
            commands.Add(wnx.srcRanging); //  5:SOUR:CURR:RANG 
            commands.Add(wnx.srcRangingLlim); //  6:SOUR:CURR:RANG:AUTO:LLIM:MIN
            commands.Add(wnx.imm); //  3:SOUR:CURR  

            commands.Add(wnx.start); //  7:SOUR:CURR:STAR 
            commands.Add(wnx.stop); //  8:SOUR:CURR:STOP 
            commands.Add(wnx.comp); // 12:SENS:VOLT:PROT 
        }


        /// <summary>
        /// Collect the setting as the statement commands on the channel in the TRACER.
        /// Sends an order on an empty instruction of the channel.
        /// </summary>
        /// <param name="commands">The instruction on the TRACER.</param>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);

            var st = stepping.PredicateSweepSetting();
            var i = st.Interlacing;
            var d = st.Duplex;
            var g = st.Gain;
            // Commands are re-emitted in full when the sweep is not interlaced and not duplexed (1
            // × 1), or when any cached command of the direct set has changed. The interlaced
            // copies are rebuilt from the direct set only if their buffers differ, so the next
            // interlaced pass starts from current values.
            if (i.Count * d.Count == 1 || !TestDuplexStillness(pwnxI, d))
            {
                if (!PwnxParamBufferEquals(pwnxI, interlaced))
                {
                    interlaced.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode.ClearCache());
                    interlaced.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse.ClearCache());
                    interlaced.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep.ClearCache());
                    interlaced.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging.ClearCache());
                    interlaced.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
                    interlaced.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
                    // The lower auto-range limit is never copied from the direct set. The
                    // interlaced copy carries only the channel, with its own buffer left at the
                    // command's default.
                    interlaced.srcRangingLlim.ClearCache(); // 6:SOUR:CURR:RANG:AUTO:LLIM:MIN
                    interlaced.imm = new Command<I.SourCurrImm>(pwnxI.imm.ClearCache());
                    interlaced.start = new Command<I.SourCurrStar>(pwnxI.start.ClearCache());
                    interlaced.stop = new Command<I.SourCurrStop>(pwnxI.stop.ClearCache());
                    interlaced.comp = new Command<I.SensVoltProt>(pwnxI.comp.ClearCache());
                }
                CommandsAddPwnx(commands, pwnxI);
            }
            else if (i.Index == 0)
            {
                if(d.Count == 1)
                {
                    // Reset here if special case.
                    if (!PwnxParamBufferEquals(interlaced, pwnxI))
                    {
                        interlaced = default(PwnxIParam);
                        interlaced.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
                        interlaced.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
                        interlaced.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
                        interlaced.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
                        interlaced.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
                        interlaced.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
                        interlaced.imm = new Command<I.SourCurrImm>(pwnxI.imm);
                        interlaced.start = new Command<I.SourCurrStar>(pwnxI.start);
                        interlaced.stop = new Command<I.SourCurrStop>(pwnxI.stop);
                        interlaced.comp = new Command<I.SensVoltProt>(pwnxI.comp);
                    }
                }
                else
                {
                    interlaced = Magnify(pwnxI, g);
                }
                CommandsAddPwnx(commands, interlaced);
            }
            else
            {
                // Later interlaced passes scale the pulse base, start and stop by the gain, then
                // clip start and stop to the interlaced range. Each value is then snapped to the
                // resolution of the auto range picked for it. For example, with gain 0.5 and start
                // 0.2 A, start becomes 0.1 A before clipping and qualifying.
                var imm = g * pwnxI.imm.Buffer.Source;
                var start = g * pwnxI.start.Buffer.Start;
                var stop = g * pwnxI.stop.Buffer.Stop;
                PredicateInterlacedRange(ref start, ref stop);

                // The pulse base is qualified against the range of the larger of the two scaled
                // peaks, so it shares a range with the sweep extreme.
                interlaced.imm.Buffer.Source = InstrumentalSetting.Qualify
                    (imm, PredicateIsRange(imm, InstrumentalSetting.AbsMax(start, stop)).Resolution).Value;
                interlaced.start.Buffer.Start = InstrumentalSetting.Qualify
                    (start, PredicateIsRange(imm, start).Resolution).Value;
                interlaced.stop.Buffer.Stop = InstrumentalSetting.Qualify
                    (stop, PredicateIsRange(imm, stop).Resolution).Value;

                CommandsAddPwnx(commands, interlaced);
            }
        }

        /// <summary>
        /// Predicates the interlaced sweep range.
        /// </summary>
        /// <param name="start">Sweep start value.</param>
        /// <param name="stop">Sweep stop value.</param>
        protected override void PredicateInterlacedSweepRange(out double start, out double stop)
        {
            var stp = stepping.PredicateSweepSetting();
            var g = stp.Gain;
            start = g * pwnxI.start.Buffer.Start;
            stop = g * pwnxI.stop.Buffer.Stop;
            // Only later interlaced passes are clipped and qualified. On the first pass start and
            // stop are returned scaled by the gain but otherwise raw, which matches what
            // CollectSetting sends.
            if(stp.Interlacing.Index > 0)
            {
                PredicateInterlacedRange(ref start, ref stop);
                var imm = g * pwnxI.imm.Buffer.Source;
                start = InstrumentalSetting.Qualify(start, PredicateIsRange(imm, start).Resolution).Value;
                stop = InstrumentalSetting.Qualify(stop, PredicateIsRange(imm, stop).Resolution).Value;
            }
        }

        /// <summary>
        /// Tests settings stillness for caches.
        /// </summary>
        /// <returns>true if unchanged everything for caches.</returns>
        protected override bool TestSettingStillness()
        {
            // The setting counts as unchanged when every direct command is still cached, or when
            // this is not the first duplex pass.
            return TestDuplexStillness(pwnxI, stepping.PredicateSweepSetting().Duplex);
        }

        /// <summary>
        /// Conforms <see cref="ISetup"/> to the restriction of the pulsed-SMU.
        /// </summary>
        /// <param name="unit">The SMU unit.</param>
        protected override void ConformToUnit(P.Smu unit)
        {
            base.ConformToUnit(unit);

            pwnxI.outputMode.Buffer.Channel =
            pwnxI.shapePulse.Buffer.Channel =
            pwnxI.modeSweep.Buffer.Channel =
            pwnxI.srcRanging.Buffer.Channel =
            pwnxI.srcRangingLlim.Buffer.Channel =
            pwnxI.imm.Buffer.Channel =
            pwnxI.start.Buffer.Channel =
            pwnxI.stop.Buffer.Channel =
            pwnxI.comp.Buffer.Channel = unit.Channel;

            // A snapshot is taken before conforming, so OnPulseSet fires only if conforming
            // actually changed a buffer.
            var snapshot = default(PwnxIParam);
            snapshot.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            snapshot.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            snapshot.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            snapshot.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            snapshot.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            snapshot.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            snapshot.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            snapshot.start = new Command<I.SourCurrStar>(pwnxI.start);
            snapshot.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            snapshot.comp = new Command<I.SensVoltProt>(pwnxI.comp);

            // Limits are applied in this order: compliance first, then peaks, then polarity. The
            // pulse base and compliance are then conformed to each peak, so that every value stays
            // within the limits set by the values before it.
            SetPowerComplianceInRange(PowerComplianceSetting);
            SetComplianceInRange(ComplianceSetting);

            SetStartInRange(StartSetting);
            SetStopInRange(StopSetting);

            ArrangePulsePeakPolarity();

            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            ConformComplianceToStart();
            ConformComplianceToStop();

            OnPulseSet(snapshot);
        }

        #endregion

        #region PrimarySetting

        /// <summary>
        /// Obtains the output order as an enumeration value in <see cref="int" />.
        /// </summary>
        /// <returns>The unsigned int type value of the instruction.</returns>
        protected override int GetOutputOrder()
        {
            return 1;
        }

        /// <summary>
        /// Sets the output order in enumeration value.
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        protected override void SetOutputOrder(int value) { }

        /// <summary>
        /// Obtains the range of the SMU output quantity.
        /// Removes the subordinate dependency for the range of load quantity.
        /// </summary>
        /// <returns>The enumeration of the range value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</returns>
        protected override DataModels.IDescriptor GetSweepRange()
        {
            return I.SmuIsRanging.IsAuto;
        }

        /// <summary>
        /// Sets range for the SMU output quantity.
        /// </summary>
        /// <param name="value">The enumeration value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</param>
        protected override void SetSweepRange(DataModels.IDescriptor value) { }

        /// <summary>
        /// Obtains identifiers of output quantity ranging including auto.
        /// </summary>
        /// <returns>The enumeration of the range value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</returns>
        protected override DataModels.IDescriptorSet GetSweepRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(new[] { I.SmuIsRanging.IsAuto.Name });
        }

        /// <summary>
        /// Obtains the start value of PIV sweeping output.
        /// </summary>
        /// <returns>The floating-point value denotes [A] quantity.</returns>
        protected override DataModels.IQualifiedDouble GetStart()
        {
            return InstrumentalSetting.Qualify(
                StartSetting,
                PredicateIsRange(PulseBaseSetting, StartSetting).Resolution);
        }

        /// <summary>
        /// Sets the start value of PIV sweeping output.
        /// </summary>
        /// <param name="value">The floating-point value denotes [A] quantity.</param>
        protected override void SetStart(DataModels.IQualifiedDouble value)
        {
            // The snapshot is taken before the change, so the event is raised only when the new
            // start alters a buffer. Every setter in this region follows the same pattern.
            var pwnxI = this.pwnxI;
            var snapshot = default(PwnxIParam);
            snapshot.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            snapshot.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            snapshot.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            snapshot.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            snapshot.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            snapshot.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            snapshot.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            snapshot.start = new Command<I.SourCurrStar>(pwnxI.start);
            snapshot.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            snapshot.comp = new Command<I.SensVoltProt>(pwnxI.comp);

            SetStartInRange(value.Value);
            // Start and stop must not have opposite signs. ArrangePulsePeakPolarity zeroes the
            // smaller-magnitude one.
            ArrangePulsePeakPolarity();

            ConformPulseBaseToStart();
            ConformComplianceToPulseBase();
            ConformComplianceToStart();

            SetPulseTimingCheckSource();
            OnPulseSet(snapshot);
        }

        /// <summary>
        /// Gathers the settable start values in the valid region.
        /// </summary>
        /// <returns>The qualified values.</returns>
        protected override DataModels.IQualifiedDouble[] GetStarts()
        {
            return Traits.GetTypicalIPulsePeaks();
        }

        /// <summary>
        /// Obtains the stop value of PIV sweeping output.
        /// </summary>
        /// <returns>The floating-point value denotes [A] quantity.</returns>
        protected override DataModels.IQualifiedDouble GetStop()
        {
            return InstrumentalSetting.Qualify(
                StopSetting,
                PredicateIsRange(PulseBaseSetting, StopSetting).Resolution);
        }

        /// <summary>
        /// Sets the stop value of PIV sweeping output.
        /// </summary>
        /// <param name="value">The floating-point value denotes [A] quantity.</param>
        protected override void SetStop(DataModels.IQualifiedDouble value)
        {
            var pwnxI = this.pwnxI;
            var snapshot = default(PwnxIParam);
            snapshot.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            snapshot.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            snapshot.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            snapshot.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            snapshot.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            snapshot.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            snapshot.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            snapshot.start = new Command<I.SourCurrStar>(pwnxI.start);
            snapshot.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            snapshot.comp = new Command<I.SensVoltProt>(pwnxI.comp);

            SetStopInRange(value.Value);
            ArrangePulsePeakPolarity();

            ConformPulseBaseToStop();
            ConformComplianceToPulseBase();
            ConformComplianceToStop();

            SetPulseTimingCheckSource();
            OnPulseSet(snapshot);
        }

        /// <summary>
        /// Gathers the settable stop values in the valid region.
        /// </summary>
        /// <returns>The qualified values.</returns>
        protected override DataModels.IQualifiedDouble[] GetStops()
        {
            return Traits.GetTypicalIPulsePeaks();
        }

        /// <summary>
        /// Creates autoraning step value from the primary setting.
        /// </summary>
        /// <returns>The created value.</returns>
        protected override DataModels.IQualifiedDouble CreateAutoRangingStep()
        {
            return Traits.CreateAutoRangingPulsedIsValue(0);
        }

        /// <summary>
        /// Creates sweep source for the primary setting.
        /// </summary>
        /// <param name="count">The number of steps.</param>
        protected override DataModels.IQualifiedDouble CreateSource(int count)
        {
            // The source is counted in steps of the resolution of the range picked for the pulse
            // base and the current peaks. For example, a resolution of 1e-9 A with count 5 gives
            // 5e-9 A.
            var resolution = PredicateIsRange(PulseBaseSetting, 0.0).Resolution;
            return InstrumentalSetting.Qualify(resolution * count, resolution);
        }

        /// <summary>
        /// Obtains the range of the SMU load quantity.
        /// </summary>
        /// <returns>The enumeration of the range value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</returns>
        protected override DataModels.IDescriptor GetComplianceRange()
        {
            return I.SmuVmRanging.VmAuto;
        }

        /// <summary>
        /// Sets range for the SMU load quantity.
        /// </summary>
        /// <param name="value">The enumeration value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</param>
        protected override void SetComplianceRange(DataModels.IDescriptor value) { }

        /// <summary>
        /// Obtains identifiers of load quantity ranging.
        /// </summary>
        /// <returns>The enumeration of the range value.
        /// Refer to the <see cref="SmuIsRanging" /> and <see cref="SmuImRanging" /> enumeration.</returns>
        protected override DataModels.IDescriptorSet GetComplianceRanges()
        {
            return InstrumentalSetting.CreateDescriptorSet(new[] { I.SmuVmRanging.VmAuto.Name });
        }

        /// <summary>
        /// Obtains the limiting value of compliance.
        /// </summary>
        /// <returns>The floating-point value denotes [V] quantity.</returns>
        protected override DataModels.IQualifiedDouble GetCompliance()
        {
            return Traits.CreateAutoRangingVsValue(ComplianceSetting);
        }

        /// <summary>
        /// Sets the limiting value of compliance.
        /// </summary>
        /// <param name="value">The floating-point value denotes [V] quantity.</param>
        protected override void SetCompliance(DataModels.IQualifiedDouble value)
        {
            var pwnxI = this.pwnxI;
            var snapshot = default(PwnxIParam);
            snapshot.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            snapshot.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            snapshot.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            snapshot.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            snapshot.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            snapshot.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            snapshot.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            snapshot.start = new Command<I.SourCurrStar>(pwnxI.start);
            snapshot.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            snapshot.comp = new Command<I.SensVoltProt>(pwnxI.comp);

            SetComplianceInRange(value.Value);            
            ConformPulseBaseToCompliance();
            ConformStartToCompliance();
            ConformStopToCompliance();

            // The shared timing checks get the compliance and the start, stop and base it may have
            // clipped.
            SetPulseTimingCheckSource();
            PulseTimingCheckParams.Inst().SetPulseComplianceValue(0, ComplianceSetting);
            OnPulseSet(snapshot);
        }

        /// <summary>
        /// Gathers the selectable load value in the valid region.
        /// </summary>
        /// <returns>The qualified values.</returns>
        protected override DataModels.IQualifiedDouble[] GetCompliances()
        {
            return Traits.GetTypicalPulsedVCompliances();
        }

        /// <summary>
        /// Obtains the limiting value of power. The value becomes 0 when the setting is absent or unconcerned.
        /// </summary>
        /// <returns>The floating-point value denotes [W] quantity.</returns>
        protected override DataModels.IQualifiedDouble GetPowerCompliance()
        {
            return Si.CreatePwrCmp(Unit, PowerComplianceSetting);
        }

        /// <summary>
        /// Sets the limiting value of power. The value becomes 0 when the setting is absent or unconcerned.
        /// </summary>
        /// <param name="value">The floating-point value denotes [W] quantity.</param>
        protected override void SetPowerCompliance(DataModels.IQualifiedDouble value)
        {
            // Power compliance is fixed at zero here, so the compliance is simply re-conformed to
            // both peaks.
            SetPowerComplianceInRange(value.Value);
            ConformComplianceToStart();
            ConformComplianceToStop();
        }

        /// <summary>
        /// Gathers the selectable load power in the valid region. The value becomes 0W when voltage compliance unconcerned.
        /// </summary>
        /// <returns>The qualified values.</returns>
        protected override DataModels.IQualifiedDouble[] GetPowerCompliances()
        {
            return Traits.GetTypicalPowerCompliances();
        }

        #endregion

        #region PulsedSetting

        /// <summary>
        /// Obtains the pulse base of PIV sweeping output.
        /// </summary>
        /// <returns>The floating-point value denotes [A] quantity.</returns>
        protected DataModels.IQualifiedDouble GetPulseBase()
        {
            return InstrumentalSetting.Qualify(
                PulseBaseSetting,
                PredicateIsRange(PulseBaseSetting, Max(Abs(StartSetting), Abs(StopSetting))).Resolution);
        }

        /// <summary>
        /// Sets the pulse base of PIV sweeping output.
        /// </summary>
        /// <param name="value">The floating-point value denotes [A] quantity.</param>
        protected void SetPulseBase(DataModels.IQualifiedDouble value)
        {
            var pwnxI = this.pwnxI;
            var snapshot = default(PwnxIParam);
            snapshot.outputMode = new Command<I.SourFuncModeCurr>(pwnxI.outputMode);
            snapshot.shapePulse = new Command<I.SourFuncShapPuls>(pwnxI.shapePulse);
            snapshot.modeSweep = new Command<I.SourCurrModeSwe>(pwnxI.modeSweep);
            snapshot.srcRanging = new Command<I.SourCurrRangAuto>(pwnxI.srcRanging);
            snapshot.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            snapshot.srcRangingLlim.Buffer.Channel = pwnxI.srcRangingLlim.Buffer.Channel;
            snapshot.imm = new Command<I.SourCurrImm>(pwnxI.imm);
            snapshot.start = new Command<I.SourCurrStar>(pwnxI.start);
            snapshot.stop = new Command<I.SourCurrStop>(pwnxI.stop);
            snapshot.comp = new Command<I.SensVoltProt>(pwnxI.comp);
            
            SetPulseBaseInRange(value.Value);
            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            ConformComplianceToPulseBase();

            SetPulseTimingCheckSource();
            OnPulseSet(snapshot);
        }

        /// <summary>
        /// Obtains the start value of PIV sweeping output.
        /// </summary>
        /// <returns>The floating-point value denotes [A] quantity.</returns>
        protected override double GetStartSetting() { return StartSetting; }

        /// <summary>
        /// Obtains the stop value of PIV sweeping output.
        /// </summary>
        /// <returns>The floating-point value denotes [A] quantity.</returns>
        protected override double GetStopSetting() { return StopSetting; }

        /// <summary>
        /// Obtains the limiting value of IV compliance by the 2-terminal SMU.
        /// </summary>
        /// <returns>The floating-point value denotes [V] quantity.</returns>
        protected override double GetComplianceSetting() { return ComplianceSetting; }

        /// <summary>
        /// Create predicate which represents the range setting by auto-ranging.
        /// </summary>
        /// <returns>The predicate object.</returns>
        protected override I.SmuIsRanging CreateRangePredicate()
        {
            return new I.SmuIsAutoRanging();
        }

        /// <summary>
        /// Gets or sets DC bias setting for sweep configuration.
        /// </summary>
        double PulseBaseSetting
        {
            get { return pwnxI.imm.Buffer.Source; }
            set { pwnxI.imm.Buffer.Source = value; }
        }

        /// <summary>
        /// debug method
        /// </summary>
        public double getPulseBaseVal() { return PulseBaseSetting; }

        /// <summary>
        /// Gets or sets start setting for sweep configuration.
        /// </summary>
        double StartSetting
        {
            get { return pwnxI.start.Buffer.Start; }
            set { pwnxI.start.Buffer.Start = value; }
        }

        /// <summary>
        /// debug method
        /// </summary>
        public double getStartVal() { return StartSetting;}

        /// <summary>
        /// Gets or sets stop setting for sweep configuration.
        /// </summary>
        double StopSetting
        {
            get { return pwnxI.stop.Buffer.Stop; }
            set { pwnxI.stop.Buffer.Stop = value; }
        }

        /// <summary>
        /// debug method
        /// </summary>
        public double getStopVal() { return StopSetting; }

        /// <summary>
        /// Gets or sets voltage compliance setting for sweep configuration.
        /// </summary>
        double ComplianceSetting
        {
            get { return pwnxI.comp.Buffer.Protection; }
            set { pwnxI.comp.Buffer.Protection = value; }
        }

        /// <summary>
        /// debug method
        /// </summary>
        public double getComplianceVal() { return ComplianceSetting; }

        /// <summary>
        /// Gets or sets power compliance setting for sweep configuration.
        /// </summary>
        double PowerComplianceSetting
        {
            // Power compliance is always 0 for this channel. Every PowerComplianceSetting == 0
            // branch in this class is therefore always taken.
            get { return default(double); }
            set {}
        }

        /// <summary>
        /// Executes all the handlers of the PIV sweeping setting value changed.
        /// </summary>
        void OnPulseSet(PwnxIParam x)
        {
            // Handlers run only when one of the compared buffers differs from the snapshot. Shape,
            // sweep mode and ranging are not compared.
            if (PwnxParamBufferEquals(pwnxI, x)) return;            
            pulseSet(this, System.EventArgs.Empty);
        }

        Instrumentation.Models.TelbeTo.Intrinsics.SmuIsRange PredicateIsRange(double pulseBase, double pulsePeak)
        {
            try
            {
                // With a log sweep, the range follows the given base and peak. Otherwise it
                // follows the largest magnitude of the current base, start and stop, so all points
                // share one range.
                return PowerComplianceSetting != 0 ||
                    stepping.PredicateSweepSetting().Mode is I.LogSweepMode ?
                    Traits.GetPulsedIsRange(I.SmuIsRanging.IsAuto, Max(Abs(pulseBase), Abs(pulsePeak))) :
                    Traits.GetPulsedIsRange(I.SmuIsRanging.IsAuto, Max(
                        Abs(PulseBaseSetting), Max(Abs(StartSetting), Abs(StopSetting))));
            }
            catch
            {
                return Traits.GetPulsedIsRange(I.SmuIsRanging.IsAuto,
                    Traits.GetMaxIPulsePeakForVCompliance(0.0));
            }
        }

        void SetPulseBaseInRange(double value)
        {
            // The value is clipped in magnitude to the largest base allowed at 0 V compliance,
            // then snapped to the resolution of the range covering the base and both peaks.
            PulseBaseSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulseBaseForVCompliance(0.0));
            PulseBaseSetting = InstrumentalSetting.Qualify(
                PulseBaseSetting,
                PredicateIsRange(PulseBaseSetting, Max(Abs(StartSetting), Abs(StopSetting))).Resolution)
                    .Value;
        }

        void ConformPulseBaseTo(double pulsePeak)
        {
            PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForIPulsePeak(pulsePeak));
            // The base takes the sign of the peak. For example, base 0.01 A with peak −0.1 A
            // becomes −0.01 A. A zero peak leaves the sign unchanged.
            if (PulseBaseSetting * pulsePeak < 0) PulseBaseSetting *= -1.0;
        }

        void ConformComplianceTo(double pulsePeak)
        {
            // The voltage compliance shrinks to what this current peak allows. The measure range
            // then follows it.
            ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxVComplianceForIPulsePeak(pulsePeak));
            SetVmRange(ComplianceSetting);
        }

        void SetStartInRange(double value)
        {
            // Clipping happens before qualifying, so the resolution comes from the range of the
            // already-clipped value.
            StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulsePeakForVCompliance(0.0));
            StartSetting =
                InstrumentalSetting.Qualify(
                    StartSetting,
                    PredicateIsRange(PulseBaseSetting, StartSetting).Resolution).Value;
        }

        void ConformPulseBaseToStart()
        {
            ConformPulseBaseTo(StartSetting);
        }

        void ConformComplianceToStart()
        {
            if (PowerComplianceSetting == 0.0)
            {
                ConformComplianceTo(StartSetting);
            }
        }

        void SetStopInRange(double value)
        {
            StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulsePeakForVCompliance(0.0));
            StopSetting =
                InstrumentalSetting.Qualify(
                    StopSetting,
                    PredicateIsRange(PulseBaseSetting, StopSetting).Resolution).Value;
        }

        void ConformPulseBaseToStop()
        {
            ConformPulseBaseTo(StopSetting);
        }

        void ConformComplianceToStop()
        {
            if (PowerComplianceSetting == 0.0)
            {
                ConformComplianceTo(StopSetting);
            }
        }

        void ConformComplianceToPulseBase()
        {
            ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxVComplianceForIPulseBase(PulseBaseSetting));
            SetVmRange(ComplianceSetting);
        }

        void SetComplianceInRange(double value)
        {
            // The compliance is clipped in magnitude by both the base-based limit and the
            // peak-based limit at zero current, whichever is tighter.
            ComplianceSetting =
                InstrumentalSetting.AbsClip(InstrumentalSetting.AbsClip(value, Traits.GetMaxVComplianceForIPulseBase(0.0)),
                        Traits.GetMaxVComplianceForIPulsePeak(0.0));
            SetVmRange(ComplianceSetting);
        }

        void ConformPulseBaseToCompliance()
        {
            PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForVCompliance(ComplianceSetting));
        }

        void ConformStartToCompliance()
        {
            if (PowerComplianceSetting == 0.0)
            {
                StartSetting = InstrumentalSetting.AbsClip(StartSetting, Traits.GetMaxIPulsePeakForVCompliance(ComplianceSetting));
            }
        }

        void ConformStopToCompliance()
        {
            if (PowerComplianceSetting == 0.0)
            {
                StopSetting = InstrumentalSetting.AbsClip(StopSetting, Traits.GetMaxIPulsePeakForVCompliance(ComplianceSetting));
            }
        }

        void SetPowerComplianceInRange(double value)
        {
        }

        void ArrangePulsePeakPolarity()
        {
            // A zero on either side, or the same sign on both, is left unchanged. For mixed signs,
            // the peak with the smaller magnitude is zeroed. For example, start −0.1 A and stop
            // 0.3 A give start 0.
            if (StartSetting * StopSetting >= 0.0) return;

            if (Abs(StartSetting) < Abs(StopSetting)) StartSetting = 0.0;
            else StopSetting = 0.0;
        }

        static bool TestDuplexStillness(PwnxIParam pwnx, IIndexer duplex)
        {
            // && binds tighter than ||, so any duplex pass after the first counts as still,
            // whatever is cached.
            return
                pwnx.outputMode.Cached &&
                pwnx.shapePulse.Cached &&
                pwnx.modeSweep.Cached &&
                pwnx.srcRanging.Cached &&
                pwnx.srcRangingLlim.Cached &&
                
                pwnx.imm.Cached &&
                pwnx.start.Cached &&
                pwnx.stop.Cached &&
                pwnx.comp.Cached ||
                duplex.Index != 0;
        }

        bool PwnxParamBufferEquals(PwnxIParam srcX, PwnxIParam srcY)
        {
            return
                srcX.outputMode.BufferEquals(srcY.outputMode) &&
                srcX.imm.BufferEquals(srcY.imm) &&
                srcX.start.BufferEquals(srcY.start) &&
                srcX.stop.BufferEquals(srcY.stop) &&
                srcX.comp.BufferEquals(srcY.comp);
        }

        /// <summary>
        /// Only the base, start and stop are scaled. Compliance and mode are copied unchanged, and
        /// the scaled values are not re-qualified here. The scaled commands count as not sent, so
        /// each pass programs its own.
        /// </summary>
        static PwnxIParam Magnify(PwnxIParam pwnx, double gain)
        {
            PwnxIParam interlaced = default(PwnxIParam);
            interlaced.outputMode = new Command<I.SourFuncModeCurr>(pwnx.outputMode);
            interlaced.shapePulse = new Command<I.SourFuncShapPuls>(pwnx.shapePulse);
            interlaced.modeSweep = new Command<I.SourCurrModeSwe>(pwnx.modeSweep);
            interlaced.srcRanging = new Command<I.SourCurrRangAuto>(pwnx.srcRanging);
            interlaced.srcRangingLlim = new Command<I.SourCurrRangAutoLlimMin>();
            interlaced.srcRangingLlim.Buffer.Channel = pwnx.srcRangingLlim.Buffer.Channel;
            interlaced.imm = new Command<I.SourCurrImm>(pwnx.imm).ClearCache();
            interlaced.start = new Command<I.SourCurrStar>(pwnx.start).ClearCache();
            interlaced.stop = new Command<I.SourCurrStop>(pwnx.stop).ClearCache();
            interlaced.comp = new Command<I.SensVoltProt>(pwnx.comp);
            interlaced.imm.Buffer.Source = pwnx.imm.Buffer.Source * gain;
            interlaced.start.Buffer.Start = pwnx.start.Buffer.Start * gain;
            interlaced.stop.Buffer.Stop = pwnx.stop.Buffer.Stop * gain;
            return interlaced;
        }
               
        #endregion

        #region IRecoverable
               
        public override void Recover() {}

        #endregion

        #region IHadVoltCompliance

        /// <summary>
        /// Gets whether the instrumental setting accompanies high voltage.
        /// </summary>
        public override bool IsHighVoltage 
        {
            // Magnitudes above 42 V are flagged as high voltage, and the check uses the compliance
            // only, not the current.
            get { return Abs(pwnxI.comp.Buffer.Protection) > 42.0; }
        }

        #endregion

        /// <summary>
        /// The pulse timing checks hold the unscaled direct values, not the interlaced ones.
        /// </summary>
        void SetPulseTimingCheckSource()
        {
            PulseTimingCheckParams.Inst().SetStartValue(0, this.StartSetting);
            PulseTimingCheckParams.Inst().SetStopValue(0, this.StopSetting);
            PulseTimingCheckParams.Inst().SetPulseBaseValue(0, this.PulseBaseSetting);            
        }

        #region Private Field

        PwnxIParam pwnxI;
        PwnxIParam interlaced;
        EventHandler pulseSet;

        #endregion
    }
}
