namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    /// <summary>
    /// Is an smu setting for staircase sweep measurement.<para/>
    /// </summary>
    public class SmuPrimaryVStaircaseSweepChannelSetting : SmuPrimaryVSweepChannelSetting
    {
        private struct WnxVParam
        {
            public Command<SourFuncModeVolt> outputMode;
            public Command<SourFuncShapDC> shapeDC;
            public Command<SourVoltModeSwe> modeSweep;
            public Command<SourVoltRangAuto> srcRanging;
            public Command<SourVoltRangAutoLlimMin> srcRangingLlim;
            public Command<SourVoltImm> imm;
            public Command<SourVoltStar> start;
            public Command<SourVoltStop> stop;
            public Command<SensCurrProt> comp;
        }

        private WnxVParam wnxV;
        private WnxVParam interlaced;

        /// <summary>
        /// Creates a new instance of SmuPrimaryVStaircaseSweepChannelSetting.<para/>
        /// </summary>
        /// <param name="context">An <see cref="ISetupContext"/> object<para/></param>
        /// <param name="smu">A <see cref="Smu"/> object<para/></param>
        /// <param name="stepping">An <see cref="ISmuSweepPredicate"/> object.<para/></param>
        public SmuPrimaryVStaircaseSweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
            : base(context, smu, stepping)
        {
            this.wnxV = default(WnxVParam);
            this.wnxV.outputMode = new Command<SourFuncModeVolt>();
            this.wnxV.shapeDC = new Command<SourFuncShapDC>();
            this.wnxV.modeSweep = new Command<SourVoltModeSwe>();
            this.wnxV.srcRanging = new Command<SourVoltRangAuto>();
            this.wnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
            this.wnxV.imm = new Command<SourVoltImm>();
            this.wnxV.start = new Command<SourVoltStar>();
            this.wnxV.stop = new Command<SourVoltStop>();
            this.wnxV.comp = new Command<SensCurrProt>();

            this.wnxV.outputMode.Buffer.Channel
                = this.wnxV.shapeDC.Buffer.Channel
                = this.wnxV.modeSweep.Buffer.Channel
                = this.wnxV.srcRanging.Buffer.Channel
                = this.wnxV.srcRangingLlim.Buffer.Channel
                = this.wnxV.imm.Buffer.Channel
                = this.wnxV.start.Buffer.Channel
                = this.wnxV.stop.Buffer.Channel
                = this.wnxV.comp.Buffer.Channel = smu.Channel;

            // The defaults are 0 V for start, stop and immediate source, and 0.0001 A for
            // compliance.
            this.wnxV.imm.Buffer.Source = 0d;
            this.wnxV.start.Buffer.Start = 0d;
            this.wnxV.stop.Buffer.Stop = 0d;
            this.wnxV.comp.Buffer.Protection = .0001d;

            // The interlaced set starts as a copy of wnxV, so an unscaled first run sends the same
            // buffers.
            this.interlaced = default(WnxVParam);
            this.interlaced.outputMode = new Command<SourFuncModeVolt>(wnxV.outputMode);
            this.interlaced.shapeDC = new Command<SourFuncShapDC>(wnxV.shapeDC);
            this.interlaced.modeSweep = new Command<SourVoltModeSwe>(wnxV.modeSweep);
            this.interlaced.srcRanging = new Command<SourVoltRangAuto>(wnxV.srcRanging);
            this.interlaced.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
            this.interlaced.srcRangingLlim.Buffer.Channel = wnxV.srcRangingLlim.Buffer.Channel;
            this.interlaced.imm = new Command<SourVoltImm>(wnxV.imm);
            this.interlaced.start = new Command<SourVoltStar>(wnxV.start);
            this.interlaced.stop = new Command<SourVoltStop>(wnxV.stop);
            this.interlaced.comp = new Command<SensCurrProt>(wnxV.comp);

            // This channel is recorded as not pulsed for the pulse timing check.
            PulseTimingCheckParams.Inst().SetIsPulse(0, smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);
        }

        /// <summary>
        /// Creates a new instance of SmuPrimaryVStaircaseSweepChannelSetting.<para/>
        /// </summary>
        /// <param name="x">An <see cref="SmuPrimaryVSweepChannelSetting"/> object<para/></param>
        public SmuPrimaryVStaircaseSweepChannelSetting(SmuPrimaryVSweepChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            // This sets up the same defaults as the other constructor before Adopt copies settings
            // from x.
            this.wnxV = default(WnxVParam);
            this.wnxV.outputMode = new Command<SourFuncModeVolt>();
            this.wnxV.shapeDC = new Command<SourFuncShapDC>();
            this.wnxV.modeSweep = new Command<SourVoltModeSwe>();
            this.wnxV.srcRanging = new Command<SourVoltRangAuto>();
            this.wnxV.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
            this.wnxV.imm = new Command<SourVoltImm>();
            this.wnxV.start = new Command<SourVoltStar>();
            this.wnxV.stop = new Command<SourVoltStop>();
            this.wnxV.comp = new Command<SensCurrProt>();

            this.wnxV.outputMode.Buffer.Channel
                = this.wnxV.shapeDC.Buffer.Channel
                = this.wnxV.modeSweep.Buffer.Channel
                = this.wnxV.srcRanging.Buffer.Channel
                = this.wnxV.srcRangingLlim.Buffer.Channel
                = this.wnxV.imm.Buffer.Channel
                = this.wnxV.start.Buffer.Channel
                = this.wnxV.stop.Buffer.Channel
                = this.wnxV.comp.Buffer.Channel = ChannelSetting<Smu>.GetUnit(x).Channel;

            this.wnxV.imm.Buffer.Source = 0d;
            this.wnxV.start.Buffer.Start = 0d;
            this.wnxV.stop.Buffer.Stop = 0d;
            this.wnxV.comp.Buffer.Protection = .0001d;

            this.interlaced = default(WnxVParam);
            this.interlaced.outputMode = new Command<SourFuncModeVolt>(wnxV.outputMode);
            this.interlaced.shapeDC = new Command<SourFuncShapDC>(wnxV.shapeDC);
            this.interlaced.modeSweep = new Command<SourVoltModeSwe>(wnxV.modeSweep);
            this.interlaced.srcRanging = new Command<SourVoltRangAuto>(wnxV.srcRanging);
            this.interlaced.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
            this.interlaced.srcRangingLlim.Buffer.Channel = wnxV.srcRangingLlim.Buffer.Channel;
            this.interlaced.imm = new Command<SourVoltImm>(wnxV.imm);
            this.interlaced.start = new Command<SourVoltStar>(wnxV.start);
            this.interlaced.stop = new Command<SourVoltStop>(wnxV.stop);
            this.interlaced.comp = new Command<SensCurrProt>(wnxV.comp);

            // The channel must come from x here, since this object's own unit is only settled by
            // Adopt.
            PulseTimingCheckParams.Inst().SetIsPulse(0, ChannelSetting<Smu>.GetUnit(x).Channel.FrameIndex, ChannelSetting<Smu>.GetUnit(x).Channel.SlotNumber, false);
            // Adopt runs last so that the settings copied from x override the defaults set above.
            SmuPrimarySweepChannelSetting.Adopt(this, x);
        }

        private void CommandsAddWnx(List<ICommandCache> commands, WnxVParam wnx)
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
        /// Collects settings commands before epilog's readback executing.<para/>
        /// </summary>
        /// <param name="commands">An object to cache commands.<para/></param>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            base.CollectSetting(commands);
            var setting = this.stepping.PredicateSweepSetting();
            var interlacing = setting.Interlacing;
            var duplex = setting.Duplex;
            var gain = setting.Gain;

            // This branch is taken for a single run (one interlace step times one duplex step). It
            // is also taken when some wnxV command is no longer cached and the duplex index is 0.
            // The interlaced set is then resynced from wnxV, and wnxV itself is sent unscaled.
            if (interlacing.Count * duplex.Count == 1
                || !TestDuplexStillness(this.wnxV, duplex))
            {
                if (!this.WnxParamBufferEquals(this.wnxV, this.interlaced))
                {
                    // ClearCache is called on each base command before copying, so both the base
                    // and interlaced copies are marked as needing to be sent again.
                    this.interlaced.outputMode = new Command<SourFuncModeVolt>(this.wnxV.outputMode.ClearCache());
                    this.interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxV.shapeDC.ClearCache());
                    this.interlaced.modeSweep = new Command<SourVoltModeSwe>(this.wnxV.modeSweep.ClearCache());
                    this.interlaced.srcRanging = new Command<SourVoltRangAuto>(this.wnxV.srcRanging.ClearCache());
                    this.interlaced.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
                    this.interlaced.srcRangingLlim.Buffer.Channel = this.wnxV.srcRangingLlim.Buffer.Channel;
                    this.interlaced.srcRangingLlim.ClearCache();
                    this.interlaced.imm = new Command<SourVoltImm>(this.wnxV.imm.ClearCache());
                    this.interlaced.start = new Command<SourVoltStar>(this.wnxV.start.ClearCache());
                    this.interlaced.stop = new Command<SourVoltStop>(this.wnxV.stop.ClearCache());
                    this.interlaced.comp = new Command<SensCurrProt>(this.wnxV.comp.ClearCache());
                }

                // The unscaled wnxV set is what is sent in this case.
                this.CommandsAddWnx(commands, this.wnxV);
                return;
            }
            else if (0 == interlacing.Index)
            {
                if (1 == duplex.Count)
                {
                    if (!this.WnxParamBufferEquals(this.interlaced, this.wnxV))
                    {
                        this.interlaced = default(WnxVParam);
                        this.interlaced.outputMode = new Command<SourFuncModeVolt>(this.wnxV.outputMode);
                        this.interlaced.shapeDC = new Command<SourFuncShapDC>(this.wnxV.shapeDC);
                        this.interlaced.modeSweep = new Command<SourVoltModeSwe>(this.wnxV.modeSweep);
                        this.interlaced.srcRanging = new Command<SourVoltRangAuto>(this.wnxV.srcRanging);
                        this.interlaced.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
                        this.interlaced.srcRangingLlim.Buffer.Channel = this.wnxV.srcRangingLlim.Buffer.Channel;
                        this.interlaced.imm = new Command<SourVoltImm>(this.wnxV.imm);
                        this.interlaced.start = new Command<SourVoltStar>(this.wnxV.start);
                        this.interlaced.stop = new Command<SourVoltStop>(this.wnxV.stop);
                        this.interlaced.comp = new Command<SensCurrProt>(this.wnxV.comp);
                    }
                }
                else
                {
                    this.interlaced = Magnify(this.wnxV, gain);
                }

                this.CommandsAddWnx(commands, this.interlaced);
                return;
            }

            // On later interlace passes only start, stop and the immediate source are changed in
            // place; the other interlaced commands keep what the earlier pass left. For example,
            // gain 2, start 1.5 V and stop 5 V give 3 V and 10 V. The base range check then limits
            // these values, and they are rounded to the resolution of their range.
            var start = gain * this.wnxV.start.Buffer.Start;
            var stop = gain * this.wnxV.stop.Buffer.Stop;
            base.PredicateInterlacedRange(ref start, ref stop);
            this.interlaced.start.Buffer.Start = InstrumentalSetting.Qualify(start, this.PredicateVsRange(start).Resolution).Value;
            // The immediate source follows the rounded start so that the output sits at the first
            // step before the sweep begins.
            this.interlaced.imm.Buffer.Source = this.interlaced.start.Buffer.Start;
            this.interlaced.stop.Buffer.Stop = InstrumentalSetting.Qualify(stop, this.PredicateVsRange(stop).Resolution).Value;

            this.CommandsAddWnx(commands, this.interlaced);
        }

        /// <summary>
        /// Predicates sweep's interlaced start and stop.<para/>
        /// Irrelevant to the sconfiguration of stepping's duplex, use this.wnxV<para/>
        /// to predicate where sweeping is interlaced!<para/>
        /// </summary>
        /// <param name="start">The predicated start.<para/></param>
        /// <param name="stop">The predicated end.<para/></param>
        protected override void PredicateInterlacedSweepRange(out double start, out double stop)
        {
            var setting = this.stepping.PredicateSweepSetting();
            var gain = setting.Gain;
            start = gain * this.wnxV.start.Buffer.Start;
            stop = gain * this.wnxV.stop.Buffer.Stop;

            // On the first interlace pass the scaled values are returned as they are. Later passes
            // apply the same limit and rounding as CollectSetting, so the prediction matches what
            // is sent.
            if (0 < setting.Interlacing.Index)
            {
                base.PredicateInterlacedRange(ref start, ref stop);
                start = InstrumentalSetting.Qualify(start, this.PredicateVsRange(start).Resolution).Value;
                stop = InstrumentalSetting.Qualify(stop, this.PredicateVsRange(stop).Resolution).Value;
            }
        }

        /// <summary>
        /// Tests whether the parameters are equal such that new command is only needed.<para/>
        /// </summary>
        /// <returns>True for still, false otherwise.<para/></returns>
        protected override bool TestSettingStillness()
        {
            return TestDuplexStillness(this.wnxV, this.stepping.PredicateSweepSetting().Duplex);
        }

        /// <summary>
        /// Conforms <see cref="SmuCompositeSetting{T}"/> to its <see cref="StartSetting"/>.<para/>
        /// </summary>
        /// <param name="unit">An <see cref="Smu"/> object<para/></param>
        protected override void ConformToUnit(Smu unit)
        {
            base.ConformToUnit(unit);

            this.wnxV.outputMode.Buffer.Channel
                = this.wnxV.shapeDC.Buffer.Channel
                = this.wnxV.modeSweep.Buffer.Channel
                = this.wnxV.srcRanging.Buffer.Channel
                = this.wnxV.srcRangingLlim.Buffer.Channel
                = this.wnxV.imm.Buffer.Channel
                = this.wnxV.start.Buffer.Channel
                = this.wnxV.stop.Buffer.Channel
                = this.wnxV.comp.Buffer.Channel = unit.Channel;

            // The order matters here. Each value is first limited alone, then the polarity is
            // arranged, and then compliance is reduced to what both the final start and the final
            // stop allow.
            SetPowerComplianceInRange(PowerComplianceSetting);
            SetComplianceInRange(ComplianceSetting);
            SetStartInRange(StartSetting);
            SetStopInRange(StopSetting);

            ArrangeSweepPolarity();
            ConformComplianceToStart();
            ConformComplianceToStop();
        }
        #region Sweep
        #region Output Order
        /// <summary>
        /// Gets the output order to the trace buffer of this <see cref="SmuPrimarySweepChannelSetting"/>.<para/>
        /// </summary>
        /// <returns>An object indicating the order.<para/></returns>
        protected override int GetOutputOrder()
        {
            // The order is fixed at 1, and SetOutputOrder ignores any value it is given.
            return 1;
        }

        /// <summary>
        /// Sets the output order to the trace buffer of this <see cref="SmuPrimarySweepChannelSetting"/> to the specified value.<para/>
        /// </summary>
        /// <param name="value">An object indicating the list order.<para/></param>
        protected override void SetOutputOrder(int value)
        {
        }
        #endregion

        #region Range Finding
        #region Range
        /// <summary>
        /// Gets the voltage range of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IDescriptor"/> value.<para/></returns>
        protected override IDescriptor GetSweepRange()
        {
            // Auto-ranging is forced when sweeping is performed.
            return SmuVsRanging.VsAuto;
        }

        /// <summary>
        /// Sets the voltage range of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IDescriptor"/> value.<para/></param>
        protected override void SetSweepRange(IDescriptor value)
        {
        }

        /// <summary>
        /// Gets the available voltage ranges of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IDescriptor"/> values.<para/></returns>
        protected override IDescriptorSet GetSweepRanges()
        {
            // Auto-ranging is the only option available when sweeping is performed.
            return InstrumentalSetting.CreateDescriptorSet(SmuVsRanging.VsAuto.Name);
        }
        #endregion

        #region Source
        #region Basis
        /// <summary>
        /// Gets the start voltage of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IQualifiedDouble"/> value in Volts.<para/></returns>
        protected override IQualifiedDouble GetStart()
        {
            return InstrumentalSetting.Qualify(StartSetting, this.PredicateVsRange(StartSetting).Resolution);
        }

        /// <summary>
        /// Sets the start voltage of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object to the specified number.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IQualifiedDouble"/> value in Volts.<para/></param>
        protected override void SetStart(IQualifiedDouble value)
        {
            // A new start moves compliance to fit the voltage. A new compliance moves the voltages
            // to fit the current (see SetCompliance), so whichever was set last wins.
            SetStartInRange(value.Value);
            ArrangeSweepPolarity();
            ConformComplianceToStart();
        }

        /// <summary>
        /// Gets the available start voltage source candidates of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IQualifiedDouble"/> values in Volts.<para/></returns>
        protected override IQualifiedDouble[] GetStarts()
        {
            return this.Traits.GetTypicalVSources();
        }

        /// <summary>
        /// Gets the stop voltage of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IQualifiedDouble"/> value in Volts.<para/></returns>
        protected override IQualifiedDouble GetStop()
        {
            return InstrumentalSetting.Qualify(StopSetting, this.PredicateVsRange(StopSetting).Resolution);
        }

        /// <summary>
        /// Sets the stop voltage of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object to the specified number.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IQualifiedDouble"/> value in Volts.<para/></param>
        protected override void SetStop(IQualifiedDouble value)
        {
            SetStopInRange(value.Value);
            ArrangeSweepPolarity();
            ConformComplianceToStop();
        }

        /// <summary>
        /// Gets the available stop voltage source candidates of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IQualifiedDouble"/> values in Volts.<para/></returns>
        protected override IQualifiedDouble[] GetStops()
        {
            return this.Traits.GetTypicalVSources();
        }

        /// <summary>
        /// Creates a spot voltage source to be added upon amplitude recording
        /// when auto-ranging is selected.<para/>
        /// </summary>
        /// <returns>An <see cref="IQualifiedDouble"/> voltage in Volt.<para/></returns>
        protected override IQualifiedDouble CreateAutoRangingStep()
        {
            return this.Traits.CreateAutoRangingVsValue(0);
        }

        /// <summary>
        /// Creates a qualified voltage.<para/>
        /// </summary>
        /// <param name="count">The number of steps.<para/></param>
        /// <returns>An <see cref="IQualifiedDouble"/> value.<para/></returns>
        protected override IQualifiedDouble CreateSource(int count)
        {
            // The step uses the resolution of the range picked for the current start and stop, not
            // for 0 V. For example, with a resolution of 0.001 V, count 25 gives 0.025 V.
            var resolution = PredicateVsRange(0).Resolution;
            return InstrumentalSetting.Qualify(resolution * count, resolution);
        }
        #endregion

        #region Current
        #region Range
        /// <summary>
        /// Gets the compliance range of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IDescriptor"/> value.<para/></returns>
        protected override IDescriptor GetComplianceRange()
        {
            // Auto-ranging is the only option available when sweeping is performed.
            return SmuImRanging.ImAuto;
        }

        /// <summary>
        /// Sets the compliance range of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IDescriptor"/> value.<para/></param>
        protected override void SetComplianceRange(IDescriptor value)
        {
        }

        /// <summary>
        /// Gets the available compliance ranges of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IDescriptor"/> values.<para/></returns>
        protected override IDescriptorSet GetComplianceRanges()
        {
            // Auto-ranging is the only option available when sweeping is performed.
            return InstrumentalSetting.CreateDescriptorSet(SmuImRanging.ImAuto.Name);
        }
        #endregion

        /// <summary>
        /// Gets current compliance of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IQualifiedDouble"/> value in Amperes.<para/></returns>
        protected override IQualifiedDouble GetCompliance()
        {
            return this.Traits.CreateAutoRangingIsValue(this.ComplianceSetting);
        }

        /// <summary>
        /// Sets the current compliance of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object to the specified number.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IQualifiedDouble"/> value in Amperes.<para/></param>
        protected override void SetCompliance(IQualifiedDouble value)
        {
            SetComplianceInRange(value.Value);
            // The voltages are clipped but not rounded again, so they may end up off the
            // resolution grid until the next SetStart or SetStop.
            ConformStartToCompliance();
            ConformStopToCompliance();
        }

        /// <summary>
        /// Gets the available current compliance candidates of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IQualifiedDouble"/> values in Amperes.<para/></returns>
        protected override IQualifiedDouble[] GetCompliances()
        {
            return this.Traits.GetTypicalICompliances();
        }

        /// <summary>
        /// Gets the power compliance of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An <see cref="IQualifiedDouble"/> value in Watts.<para/></returns>
        protected override IQualifiedDouble GetPowerCompliance()
        {
            return SetupIntrinsic.CreatePwrCmp(this.Unit, this.PowerComplianceSetting);
        }

        /// <summary>
        /// Sets the power compliance of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object to the specified number.<para/>
        /// </summary>
        /// <param name="value">An <see cref="IQualifiedDouble"/> value in Watts.<para/></param>
        protected override void SetPowerCompliance(IQualifiedDouble value)
        {
            SetPowerComplianceInRange(value.Value);
            ConformComplianceToStart();
            ConformComplianceToStop();
        }

        /// <summary>
        /// Gets available power compliance candidates of this <see cref="SmuPrimaryVStaircaseSweepChannelSetting"/> object.<para/>
        /// </summary>
        /// <returns>An array of <see cref="IQualifiedDouble"/> values in Watts.<para/></returns>
        protected override IQualifiedDouble[] GetPowerCompliances()
        {
            return this.Traits.GetTypicalPowerCompliances();
        }

        /// <summary>
        /// Gets the start setting.<para/>
        /// </summary>
        /// <returns>The value settled.<para/></returns>
        protected override double GetStartSetting()
        {
            return this.StartSetting;
        }

        /// <summary>
        /// Gets the stop setting.<para/>
        /// </summary>
        /// <returns>The value settled.<para/></returns>
        protected override double GetStopSetting()
        {
            return this.StopSetting;
        }

        /// <summary>
        /// Gets the compliance setting.<para/>
        /// </summary>
        /// <returns>The value settled.<para/></returns>
        protected override double GetComplianceSetting()
        {
            return this.ComplianceSetting;
        }

        /// <summary>
        /// Creates the range predicate.<para/>
        /// </summary>
        /// <returns>The predicate object.<para/></returns>
        protected override SmuVsRanging CreateRangePredicate()
        {
            return new SmuVsAutoRanging();
        }

        /// <summary>
        /// Gets or sets the start setting.<para/>
        /// </summary>
        private double StartSetting
        {
            get
            {
                return this.wnxV.start.Buffer.Start;
            }

            set
            {
                // Start also drives the immediate source, so the output level before the sweep
                // always equals the start voltage.
                this.wnxV.start.Buffer.Start = this.wnxV.imm.Buffer.Source = value;
            }
        }

        /// <summary>
        /// Gets or sets the stop setting.<para/>
        /// </summary>
        private double StopSetting
        {
            get
            {
                return this.wnxV.stop.Buffer.Stop;
            }

            set
            {
                this.wnxV.stop.Buffer.Stop = value;
            }
        }

        /// <summary>
        /// Gets or sets the compliance setting.<para/>
        /// </summary>
        private double ComplianceSetting
        {
            get
            {
                return this.wnxV.comp.Buffer.Protection;
            }

            set
            {
                this.wnxV.comp.Buffer.Protection = value;
            }
        }

        /// <summary>
        /// Gets or sets the power compliance setting.<para/>
        /// </summary>
        private double PowerComplianceSetting
        {
            get
            {
                // Power compliance is not supported on this channel, so it always reads zero.
                return .0d;
            }

            set
            {
            }
        }

        /// <summary>
        /// Predicates voltage range of staircase sweeping.<para/>
        /// </summary>
        /// <param name="value"><para/></param>
        /// <returns>A <seealso cref="SmuVsRange"/> object.<para/></returns>
        private SmuVsRange PredicateVsRange(double value)
        {
            try
            {
                // PowerComplianceSetting always reads 0, so the second branch is the one taken.
                // Start and stop then share the range of the larger magnitude. For example, start
                // -2 V and stop 5 V both use the range found for 5 V.
                return this.PowerComplianceSetting != .0d
                    ? this.Traits.GetVsRange(SmuVsRanging.VsAuto, value)
                    : this.Traits.GetVsRange(SmuVsRanging.VsAuto, Math.Max(Math.Abs(this.StartSetting), Math.Abs(this.StopSetting)));
            }
            catch
            {
                // If range lookup throws, this falls back to the range for the largest voltage
                // allowed at zero current.
                return this.Traits.GetVsRange(SmuVsRanging.VsAuto, this.Traits.GetMaxVsFor(.0d));
            }
        }

        /// <summary>
        /// Sets the <see cref="StartSetting"/><para/>
        /// to a value within the limit of the current range as prim.<para/>
        /// </summary>
        /// <param name="value">The value to set.<para/></param>
        private void SetStartInRange(double value)
        {
            // Clipping comes before rounding, so the rounded value is taken from a number already
            // inside the zero-current voltage limit.
            this.StartSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVsFor(.0d));
            // The resolution depends on both start and stop (see PredicateVsRange), so changing
            // one can move the other's rounding grid.
            this.StartSetting = InstrumentalSetting.Qualify(this.StartSetting, this.PredicateVsRange(this.StartSetting).Resolution).Value;
        }

        /// <summary>
        /// Conforms <see cref="ComplianceSetting"/> to <see cref="StartSetting"/> if power compliance <see cref="PowerComplianceSetting"/><para/>
        /// is zero as a boundary constraint.<para/>
        /// </summary>
        private void ConformComplianceToStart()
        {
            if (0d == this.PowerComplianceSetting)
            {
                // The compliance is clipped to the largest current allowed at the start voltage.
                // It is only ever reduced here, never raised back.
                this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIsFor(this.StartSetting));

                // Also conform the compliance range.
                SetImRange(this.ComplianceSetting);
            }
        }

        /// <summary>
        /// Sets the <see cref="StopSetting"/><para/>
        /// to a value within the limit of the current range as prim.<para/>
        /// </summary>
        /// <param name="value">The value to set.<para/></param>
        private void SetStopInRange(double value)
        {
            this.StopSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxVsFor(.0d));
            this.StopSetting = InstrumentalSetting.Qualify(this.StopSetting, this.PredicateVsRange(this.StopSetting).Resolution).Value;
        }

        /// <summary>
        /// Conforms <see cref="ComplianceSetting"/> to <see cref="StopSetting"/> if power compliance <see cref="PowerComplianceSetting"/><para/>
        /// is zero as a boundary constraint.<para/>
        /// </summary>
        private void ConformComplianceToStop()
        {
            if (0d == this.PowerComplianceSetting)
            {
                this.ComplianceSetting = InstrumentalSetting.AbsClip(this.ComplianceSetting, this.Traits.GetMaxIsFor(this.StopSetting));

                // Also conform the compliance range.
                SetImRange(this.ComplianceSetting);
            }
        }

        /// <summary>
        /// Sets the <see cref="ComplianceSetting"/> to a value within<para/>
        /// the limit of the current range as prim.<para/>
        /// </summary>
        /// <param name="value">The value to set.<para/></param>
        private void SetComplianceInRange(double value)
        {
            this.ComplianceSetting = InstrumentalSetting.AbsClip(value, this.Traits.GetMaxIsFor(.0d));
            SetImRange(this.ComplianceSetting);
        }

        /// <summary>
        /// Conforms <see cref="StartSetting"/> to <see cref="ComplianceSetting"/> if power compliance <see cref="PowerComplianceSetting"/><para/>
        /// is zero a boundary constraint.<para/>
        /// </summary>
        private void ConformStartToCompliance()
        {
            if (0d == this.PowerComplianceSetting)
            {
                this.StartSetting = InstrumentalSetting.AbsClip(this.StartSetting, this.Traits.GetMaxVsFor(this.ComplianceSetting));
            }
        }

        /// <summary>
        /// Conforms <see cref="StopSetting"/> to <see cref="ComplianceSetting"/> if power compliance <see cref="PowerComplianceSetting"/><para/>
        /// is zero as a boundary constraint.<para/>
        /// </summary>
        private void ConformStopToCompliance()
        {
            if (0d == this.PowerComplianceSetting)
            {
                this.StopSetting = InstrumentalSetting.AbsClip(this.StopSetting, this.Traits.GetMaxVsFor(this.ComplianceSetting));
            }
        }

        /// <summary>
        /// Sets the <see cref="PowerComplianceSetting"/> to the specified value.<para/>
        /// </summary>
        /// <param name="value">A setting.<para/></param>
        private void SetPowerComplianceInRange(double value)
        {
            value = Math.Abs(value);
            // With bounds 0 and 0 the result is always 0, and the setter discards it anyway. Power
            // compliance therefore stays zero, and the Conform* methods always apply their limits.
            PowerComplianceSetting = InstrumentalSetting.Clip(value, .0d, .0d);
        }

        /// <summary>
        /// Conform the current sweeping polarity.<para/>
        /// </summary>
        private void ArrangeSweepPolarity()
        {
            // Do not bother if both have the same polarity.
            if ((this.StartSetting * this.StopSetting) >= .0d)
            {
                return;
            }

            // Determine which one has the maximum abslute value.
            if (Math.Abs(InstrumentalSetting.AbsMax(this.StartSetting, this.StopSetting)) <= this.Traits.MaxBipolarPulsedVs)
            {
                return;
            }

            // Consume the opposite side and make a single-sided sweep.
            if (Math.Abs(this.StartSetting) < Math.Abs(this.StopSetting))
            {
                this.StartSetting = .0d;
            }
            else
            {
                this.StopSetting = .0d;
            }
        }
        #endregion
        #endregion
        #endregion
        #endregion

        #region Interlacing
        /// <summary>
        /// This returns true when every command is cached, or for any duplex step other than the
        /// first, whatever the cache state.
        /// </summary>
        private static bool TestDuplexStillness(WnxVParam wnx, IIndexer duplex)
        {
            return (
                wnx.outputMode.Cached &&
                wnx.shapeDC.Cached &&
                wnx.modeSweep.Cached &&
                wnx.srcRanging.Cached &&
                wnx.srcRangingLlim.Cached &&
                wnx.imm.Cached &&
                wnx.start.Cached &&
                wnx.stop.Cached &&
                wnx.comp.Cached)
                || 0 != duplex.Index;
        }

        /// <summary>
        /// Only output mode, immediate source, start, stop and compliance are compared. A change
        /// limited to shape, sweep mode or ranging does not count as a difference.
        /// </summary>
        private bool WnxParamBufferEquals(WnxVParam srcX, WnxVParam srcY)
        {
            return srcX.outputMode.BufferEquals(srcY.outputMode) &&
                srcX.imm.BufferEquals(srcY.imm) &&
                srcX.start.BufferEquals(srcY.start) &&
                srcX.stop.BufferEquals(srcY.stop) &&
                srcX.comp.BufferEquals(srcY.comp);
        }

        /// <summary>
        /// The result is a new set, so wnxV is not changed. For example, start 1 V, stop 4 V and
        /// gain 0.5 give start and immediate source 0.5 V and stop 2 V. These values are not
        /// limited or rounded here. The scaled commands count as not sent, so each pass programs
        /// its own.
        /// </summary>
        private static WnxVParam Magnify(WnxVParam wnx, double gain)
        {
            WnxVParam magnified;
            magnified = default(WnxVParam);
            magnified.outputMode = new Command<SourFuncModeVolt>(wnx.outputMode);
            magnified.shapeDC = new Command<SourFuncShapDC>(wnx.shapeDC);
            magnified.modeSweep = new Command<SourVoltModeSwe>(wnx.modeSweep);
            magnified.srcRanging = new Command<SourVoltRangAuto>(wnx.srcRanging);
            // The lower ranging limit is never copied from its source. It is a new command
            // carrying only the channel, the same as in the constructors and in CollectSetting.
            magnified.srcRangingLlim = new Command<SourVoltRangAutoLlimMin>();
            magnified.srcRangingLlim.Buffer.Channel = wnx.srcRangingLlim.Buffer.Channel;
            magnified.imm = new Command<SourVoltImm>(wnx.imm).ClearCache();
            magnified.start = new Command<SourVoltStar>(wnx.start).ClearCache();
            magnified.stop = new Command<SourVoltStop>(wnx.stop).ClearCache();
            magnified.comp = new Command<SensCurrProt>(wnx.comp);

            // Attention below the magnification is applied
            magnified.start.Buffer.Start = magnified.imm.Buffer.Source = wnx.start.Buffer.Start * gain;
            magnified.stop.Buffer.Stop = wnx.stop.Buffer.Stop * gain;
            return magnified;
        }

        /// <summary>
        /// Recovers the m/m failure.<para/>
        /// </summary>
        public override void Recover()
        {
            // Attention: use the latest configuration to recover from the m/m failure.
            var cmdImm = this.interlaced.imm.Buffer;
            // The interlaced immediate source is written, so the output returns to the level last
            // prepared, scaled by gain where it applied, and not necessarily to the wnxV start.
            this.cuios[cmdImm.Channel.FrameIndex].Write(cmdImm);
        }

        public override bool IsHighVoltage
        {
            get
            {
                // The interlaced values are read here, so a gain can move the result across the 42
                // V threshold even when the user start and stop stay below it.
                return Math.Abs(this.interlaced.start.Buffer.Start) > 42d ||
                    Math.Abs(this.interlaced.stop.Buffer.Stop) > 42;
            }
        }
        #endregion
    }
}
