using System;
using System.Collections.Generic;
using Trans = Agilent.B1500.Transport;
using AgS = Agilent.B1500.Instrumentation.Models.TelbeTo;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using AKI = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using DataModel = Agilent.B1500.DataModels;
using Library = Agilent.B1500.Library;
using SPPRI = Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
    /// <summary>
    /// This abstract class brings up SmuMultiSweep behavior, in part, from the instrumental
    /// facility of InstrumentalSetting and ChannelSetting.
    /// </summary>
    public
    abstract class SmuSecondarySweepChannelSetting : ChannelSetting<AgS::Primitives.Smu>,
                                                     AKI::ISmuSecondarySweepChannelSetting,
                                                     ISmuOperationRangePredicate,
                                                     IOutputOrderPredicate,
                                                     ISmuDirectSamplingOperator,
                                                     AKI::ISmuDirectSampling,
                                                     AKI::IPolarityFilter {
        /// <summary>
        /// Updates the parameter constraints of the destination setting with the one of
        /// the source setting by a returned target.
        /// </summary>
        /// <param name="adopter"></param>
        /// <param name="adoptee"></param>
        protected
        static void Adopt(SmuSecondarySweepChannelSetting adopter,
                          SmuSecondarySweepChannelSetting adoptee) {
            // Only the power compliance is carried over from the adoptee; source and compliance
            // values stay as they are.
            adopter.SetPowerCompliance(adoptee.GetPowerCompliance());
        }

        /// <summary>
        /// Constructs an instance of SmuSecondarySweepChannelSetting.
        /// </summary>
        /// <param name="context"></param>
        protected
        SmuSecondarySweepChannelSetting(AgS::Primitives.ISetupContext context, AgS::Primitives.Smu smu, IStepSetting stepping) : base(context, smu) {
            // A null stepping argument throws here, so GetStep and StepOn can use stepping without
            // checking it.
            this.stepping = Typesafe.ThrowForNull(stepping);
            polarityFilter = new PolarityFilter();
        }
        protected
        SmuSecondarySweepChannelSetting(SmuSecondarySweepChannelSetting x) : base(x) {
            stepping = x.stepping;
            // The copy gets its own PolarityFilter with the same limit, so changing the polarity
            // limit on either copy leaves the other as it was.
            polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
        }

        public
        abstract void PredicateVRange(ref double minimum, ref double maximum);

        public
        abstract void PredicateIRange(ref double minimum, ref double maximum);

        /// <summary>
        /// This property gets the qualified descriptor that represents source
        /// range of the sweep function.
        /// </summary>
        DataModel::IDescriptor AKI::ISmuSecondarySweepChannelSetting.SweepRange {
            get { lock (sync) return AbstractStep.SourceRange; }
            set { lock (sync) AbstractStep.SourceRange = value; }
        }

        /// <summary>
        /// This property gets the set of qualified descriptors that represent
        /// avaiable source ranges of the sweep function.
        /// </summary>
        DataModel::IDescriptorSet AKI::ISmuSecondarySweepChannelSetting.SweepRanges {
            get { lock (sync) return AbstractStep.SourceRanges; }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents the start
        /// value of the sweep function.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.Start {
            get { lock (sync) return AbstractStart.Source; }
            set {
                lock (sync) {
                    // When the secondary channel is pulsed, the clipped start value is also sent
                    // to the shared pulse timing check under index 1, before it is stored locally.
                    if( PulseTimingCheckParams.Inst().GetIsSecondaryPulse() ) {
                        PulseTimingCheckParams.Inst().SetStartValue( 1, polarityFilter.Clip( value ).Value );
                    }
                    // Start is clipped by polarity before it is stored, and only then are the step
                    // range and compliance conformed. The conform calls read Start.Source, so they
                    // must run after this assignment.
                    AbstractStart.Source = polarityFilter.Clip(value);
                    ConformStepSourceToSweepRange();
                    ConformComplianceToSweepRange();
                }
            }
        }

        /// <summary>
        /// This property gets the set of qualified double values that represent the start
        /// values of multiple sweep functions.
        /// </summary>
        DataModel::IQualifiedDouble[] AKI::ISmuSecondarySweepChannelSetting.Starts {
            get { lock (sync) return polarityFilter.Clip(AbstractStart.Sources); }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents the stop
        /// value of the sweep function.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.Stop {
            get { lock (sync) return AbstractStop.Source; }
            set {
                lock (sync) {
                    // The same mirroring into the pulse timing check is done for stop as for
                    // start.
                    if( PulseTimingCheckParams.Inst().GetIsSecondaryPulse() ) {
                        PulseTimingCheckParams.Inst().SetStopValue( 1, polarityFilter.Clip( value ).Value );
                    }
                    // The order matches the Start setter: clip, store, then conform the step
                    // source and the compliance to the new sweep range.
                    AbstractStop.Source = polarityFilter.Clip(value);
                    ConformStepSourceToSweepRange();
                    ConformComplianceToSweepRange();
                }
            }
        }

        /// <summary>
        /// This property gets the set of qualified double values that represent the stop
        /// values of multiple sweep functions.
        /// </summary>
        DataModel::IQualifiedDouble[] AKI::ISmuSecondarySweepChannelSetting.Stops {
            get { lock (sync) return polarityFilter.Clip(AbstractStop.Sources); }
        }

        /// <summary>
        /// This property gets the qualified double value that represents
        /// the step value of the linear sweep.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.Step {
            get { lock (sync) return GetStep(); }
        }

        /// <summary>
        /// This property gets or sets the qualified descriptor that defines compliance
        /// limit.
        /// </summary>
        DataModel::IDescriptor AKI::ISmuSecondarySweepChannelSetting.ComplianceRange {
            get { lock (sync) return AbstractStep.ComplianceRange; }
            set { lock (sync) AbstractStep.ComplianceRange = value; }
        }

        /// <summary>
        /// This property gets the set of qualified descriptors that represent
        /// avaiable compliance ranges of the sweep function.
        /// </summary>
        DataModel::IDescriptorSet AKI::ISmuSecondarySweepChannelSetting.ComplianceRanges {
            get { lock (sync) return AbstractStep.ComplianceRanges; }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents
        /// the comliance value of the sweep function.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.Compliance {
            get { lock (sync) return GetCompliance(); }
            set {
                lock (sync) {
                    // The raw value is mirrored without clipping. A null value throws a
                    // NullReferenceException here, before ThrowForNull is reached.
                    if( PulseTimingCheckParams.Inst().GetIsSecondaryPulse() ) {
                        PulseTimingCheckParams.Inst().SetPulseComplianceValue( 1, value.Value );
                    }
                    SetCompliance(Typesafe.ThrowForNull(value));
                }
            }
        }

        /// <summary>
        /// This property gets the set of qualified double values that represent the comliance
        /// values of multiple sweep functions.
        /// </summary>
        DataModel::IQualifiedDouble[] AKI::ISmuSecondarySweepChannelSetting.Compliances {
            get { lock (sync) return AbstractStep.Compliances; }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents
        /// the power comliance value of the sweep function.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.PowerCompliance {
            get { lock (sync) return GetPowerCompliance(); }
            // The compliance is conformed after the power limit is set, because
            // ConformComplianceToSweepRange only acts when the power compliance is zero.
            set { lock (sync) { SetPowerCompliance(Typesafe.ThrowForNull(value)); ConformComplianceToSweepRange(); } }
        }

        /// <summary>
        /// This property gets the set of qualified double values that represent the power comliance
        /// values of multiple sweep functions.
        /// </summary>
        DataModel::IQualifiedDouble[] AKI::ISmuSecondarySweepChannelSetting.PowerCompliances {
            get { lock (sync) return GetPowerCompliances(); }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents
        /// output voltage comparison.
        /// </summary>
        DataModel::IQualifiedDouble AKI::ISmuSecondarySweepChannelSetting.OutputVoltageComparison {
            get { lock (sync) return AbstractStep.OutputVoltageComparison; }
            set { lock (sync) AbstractStep.OutputVoltageComparison = value; }
        }

        /// <summary>
        /// This property gets or sets the qualified double value that represents
        /// output voltage comparison.
        /// </summary>
        public
        DataModel::IQualifiedDouble OutputVoltageComparison {
            // Unlike the explicit interface member, this public accessor does not take the sync
            // lock.
            get { return Step.OutputVoltageComparison; }
            set { Step.OutputVoltageComparison = value; }
        }

        /// <summary>
        /// This property gets the set of qualified double values which define output
        /// voltage comparisons
        /// </summary>
        DataModel::IQualifiedDouble[] AKI::ISmuSecondarySweepChannelSetting.OutputVoltageComparisons {
            get { lock (sync) return AbstractStep.OutputVoltageComparisons; }
        }

        /// <summary>
        /// Determine if this steps serves other steps on to the comparison operation
        /// of output voltage or output power because this step, in part, comprises a
        /// part of stimulus array.
        /// </summary>
        /// <returns>true if this steps serves other steps on to the comparison operation; otherwise, false</returns>
        public
        bool OutputPowerComparisonApplicable {
            get { return false; }
        }

        /// <summary>
        /// This property returns the int value that represents the order of
        /// output.  It always returns 1; setting it has no effect.
        /// </summary>
        public
        int OutputOrder {
            // The setter is intentionally empty, so the output order is always 1.
            get { return 1; }
            set {}
        }

        /// <summary>
        /// Read-only property that determines wheter direct sampling is available.
        /// </summary>
        bool AKI::ISmuDirectSampling.Supporting {
            get { return DirectSampling.Supporting; }
        }

        /// <summary>
        /// Property that determines wheter direct sampling is enabled.
        /// </summary>
        bool AKI::ISmuDirectSampling.Enabled {
            get { return DirectSampling.Enabled; }
            set { DirectSampling.Enabled = value; }
        }

        /// <summary>
        /// Gets the instance of ISmuDirectSamplerSetting.
        /// </summary>
        AKI::ISmuDirectSamplerSetting AKI::ISmuDirectSampling.Setting {
            get { return DirectSampling.Setting; }
        }

        /// <summary>
        /// Gets the instance of ISmuDirectSamplerBuffer.
        /// </summary>
        AKI::ISmuDirectSamplerBuffer<double, double> AKI::ISmuDirectSampling.Buffer {
            get { return DirectSampling.Buffer; }
        }

        /// <summary>
        /// Selects the V/I channel output and synthesizes the generator to output the
        /// stimulus series designated.
        /// </summary>
        public
        void SelectVI(DataModel::DatumDescriptor vDatum, DataModel::DatumDescriptor iDatum,
                      out AgS::Intrinsics.Channel channel, out AgS::Primitives.ChannelDataDecoder[] decoders, out SPPRI::ChannelDataGenerator generator) {
            Step.SelectVI(Typesafe.ThrowForNull(vDatum), Typesafe.ThrowForNull(iDatum), out channel, out decoders, out generator);
        }

        /// <summary>
        /// Selects the V channel output and synthesizes the generator to output
        /// the stimulus series designated.
        /// </summary>
        public
        void SelectV(DataModel::DatumDescriptor vDatum,
                     out AgS::Intrinsics.Channel channel, out AgS::Primitives.ChannelDataDecoder[] decoders, out SPPRI::ChannelDataGenerator generator) {
            Step.SelectV(Typesafe.ThrowForNull(vDatum), out channel, out decoders, out generator);
        }

        /// <summary>
        /// Selects the I channel output and synthesizes the generator to output
        /// the stimulus series designated.
        /// </summary>
        public
        void SelectI(DataModel::DatumDescriptor iDatum,
                     out AgS::Intrinsics.Channel channel, out AgS::Primitives.ChannelDataDecoder[] decoders, out SPPRI::ChannelDataGenerator generator) {
            Step.SelectI(Typesafe.ThrowForNull(iDatum), out channel, out decoders, out generator);
        }

        /// <summary>
        /// Pre-computes setting details so that the GenericGroup is to eventually
        /// optimize the length of generator and sampling.
        /// </summary>
        /// <remarks>
        /// Computation of settings should not have happened at that timing, but still the
        /// GenericGroup will identify the final length of measurement data by instantiating
        /// this function early.
        /// </remarks>
        public
        void Confine() {
            // Caching the start and stop commands early lets the group learn the final data length
            // before the real computation runs.
            var caches = new List<ICommandCache>();
            Start.Collect(caches);
            Stop.Collect(caches);
            for(int i = 0; i < caches.Count; i++) caches[i].Cache();
        }

        /// <summary>
        /// Determine if the aggregation of SmuBiasChannelSettings underlying this facade keeps
        /// stillness in all those direct-operated settings.
        /// </summary>
        /// <returns>true iff the all the direct-operated SmuBiasChannelSettings keep stillness</returns>
        public
        bool TestStillness() {
            var commands = new List<ICommandCache>();
            Start.CollectUpdates(commands);
            foreach(var command in commands) {
                // Trigger-count commands do not count as changes. Any other pending update from
                // Start makes the setting non-still.
                if(command is Command<AgS::Intrinsics.TrigAcqCoun> || command is Command<AgS::Intrinsics.TrigTranCoun> ) continue;
                else return false;
            }
            // The list is cleared so that commands from Start are not checked a second time with
            // those from Stop.
            commands.Clear();
            Stop.CollectUpdates(commands);
            foreach(var command in commands) {
                if(command is Command<AgS::Intrinsics.TrigAcqCoun> || command is Command<AgS::Intrinsics.TrigTranCoun> ) continue;
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the instrumental settings from the transportation cassette designated.
        /// </summary>
        /// <param name="xfer"></param>
        public
        void Read(XferArgs<Trans::ISetReader, IvTracerSettingXferEntry.SweepChannelEntry> xfer) {
            Trans::ISetReader reader = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref reader);

            // The polarity limit is optional and is only written when it is limited, so a missing
            // entry leaves the current limit in place. It is applied first so that it clips the
            // sources that are read next.
            Trans::IElementReader<AKI::LimitationByPolarity> polarity_reader = null;
            reader.Get(xfer.Entry.LimitationByPolarity.ToString(), ref polarity_reader);
            if( null != polarity_reader ) {
                SetLimitationByPolarity( polarity_reader.Read( new Trans::EnumParser<AKI::LimitationByPolarity>() ) );
            }

            Trans::IElementReader<DataModel::IQualifiedDouble> reader_c = null;
            reader.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref reader_c);
            // The output voltage comparison is optional because Write skips it when the value is
            // zero.
            if (reader_c != null)
                Step.OutputVoltageComparison = reader_c.Read(new QualifiedDoubleValueParser());

            Trans::IElementReader<DataModel::IQualifiedDouble> reader_pc = null;
            reader.Get(xfer.Entry.PowerCompliance.ToString(), ref reader_pc);
            // Power compliance is restored before compliance, because SetCompliance only spreads
            // the value to Start, Stop and Step when the power compliance is zero. The reader for
            // this entry is assumed to be present.
            SetPowerCompliance(reader_pc.Read(new QualifiedDoubleValueParser()));

            Trans::IElementReader<DataModel::IQualifiedDouble> reader_s = null;
            reader.Get(xfer.Entry.Start.ToString(), ref reader_s);
            // The stored start and stop values are assigned directly, bypassing the polarity
            // clipping and the conform steps used by the interface setters.
            AbstractStart.Source = reader_s.Read(new QualifiedDoubleValueParser());

            Trans::IElementReader<DataModel::IQualifiedDouble> reader_e = null;
            reader.Get(xfer.Entry.Stop.ToString(), ref reader_e);
            AbstractStop.Source = reader_e.Read(new QualifiedDoubleValueParser());

            Trans::IElementReader<DataModel::IQualifiedDouble> reader_q = null;
            reader.Get(xfer.Entry.Compliance.ToString(), ref reader_q);
            SetCompliance(reader_q.Read(new QualifiedDoubleValueParser()));
        }

        /// <summary>
        /// Writes the instrumental settings to the transportation cassette designated.
        /// </summary>
        /// <param name="xfer"></param>
        public
        void Write(XferArgs<Trans::ISetWriter, IvTracerSettingXferEntry.SweepChannelEntry> xfer) {
            Trans::ISetWriter writer = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref writer);

            Trans::IElementWriter<DataModel::IQualifiedDouble> writer_s = null;
            writer.Get(xfer.Entry.Start.ToString(), ref writer_s);
            writer_s.Write(new QualifiedDoubleValueTextizer(), AbstractStart.Source);

            Trans::IElementWriter<DataModel::IQualifiedDouble> writer_e = null;
            writer.Get(xfer.Entry.Stop.ToString(), ref writer_e);
            writer_e.Write(new QualifiedDoubleValueTextizer(), AbstractStop.Source);

            Trans::IElementWriter<DataModel::IQualifiedDouble> writer_q = null;
            writer.Get(xfer.Entry.Compliance.ToString(), ref writer_q);
            writer_q.Write(new QualifiedDoubleValueTextizer(), this.GetCompliance());

            Trans::IElementWriter<DataModel::IQualifiedDouble> writer_pc = null;
            writer.Get(xfer.Entry.PowerCompliance.ToString(), ref writer_pc);
            writer_pc.Write(new QualifiedDoubleValueTextizer(), this.GetPowerCompliance());

            // A zero comparison value is not written, and Read treats a missing entry as leaving
            // the current value.
            if (this.Step.OutputVoltageComparison.Value != 0) {
                Trans::IElementWriter<DataModel::IQualifiedDouble> writer_c = null;
                writer.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref writer_c);
                writer_c.Write(new QualifiedDoubleValueTextizer(), Step.OutputVoltageComparison);
            }

            // NotLimited is the default case and is not written, which is why Read treats the
            // entry as optional.
            if( GetLimitationByPolarity() != AKI::LimitationByPolarity.NotLimited ) {
                Trans::IElementWriter<AKI::LimitationByPolarity> writer_lp = null;
                writer.Get( xfer.Entry.LimitationByPolarity.ToString(), ref writer_lp );
                writer_lp.Write( new Trans::EnumTextizer<AKI::LimitationByPolarity>(), GetLimitationByPolarity() );
            }
        }

        /// <summary>
        /// Gets the operation of the direct sampler.
        /// </summary>
        ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation {
            get { return DirectSampling.Operation; }
        }

        /// <summary>
        /// Suspends the direct sampling.
        /// </summary>
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend() {
            return DirectSampling.Suspend();
        }

        /// <summary>
        /// Resumes the direct sampling.
        /// </summary>
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume() {
            return DirectSampling.Resume();
        }

        /// <summary>
        /// This property gets or sets the limitation of the sweep source by polarity.
        /// </summary>
        AKI::LimitationByPolarity AKI::IPolarityFilter.LimitationByPolarity {
            get { lock (sync) return GetLimitationByPolarity(); }
            set { lock (sync) SetLimitationByPolarity(value); }
        }

        /// <summary>
        /// This protected property gets the aggregation of the driving protocol of the
        /// smu channels.
        /// </summary>
        protected
        virtual
        AgS::Primitives.SmuTraits Traits {
            get { return unit.Traits; }
        }
        AKI::ISmuBiasChannelSetting AbstractStart { get { return Start; } }
        AKI::ISmuBiasChannelSetting AbstractStop { get { return Stop; } }
        AKI::ISmuBiasChannelSetting AbstractStep { get { return Step; } }
        ISmuDirectSamplingOperator DirectSampling { get { return Step; } }

        protected
        abstract SmuBiasChannelSetting Start { get; }

        protected
        abstract SmuBiasChannelSetting Stop { get; }

        protected
        abstract SmuBiasChannelSetting Step { get; }

        protected
        abstract SmuBiasChannelSetting Zero { get; }

        /// <summary>
        /// Extracts the stimulus step in terms of linearity within the internal series data.
        /// </summary>
        /// <returns>The qualified double value of the linear step</returns>
        protected
        DataModel::IQualifiedDouble GetStep() {
            var step = CreateAutoRangingStep();
            // The linear step is derived from start, stop and the step count of the primary
            // stepping.
            step.Value = InstrumentalSetting.GetLinearStep(Start.Source.Value, Stop.Source.Value, stepping.StepCount);
            return step;
        }

        /// <summary>
        /// Sets up a SmuBiasChannelSetting object whose properties are consistent with the
        /// current state of the sweep step designated.  This function is a helper element to
        /// instantiate the collector class.
        /// </summary>
        /// <param name="bias"></param>
        protected
        SmuBiasChannelSetting StepOn(SmuBiasChannelSetting bias) {
            int step_count = stepping.StepCount;
            int step_index = stepping.StepIndex;
            // With a single step there is no series to sample, so the start value is used as the
            // source directly.
            if(step_count == 1) {
                bias.Compliance = GetCompliance();
                bias.Source     = Start.Source ;
                bias.ComplyToPower(GetPowerCompliance().Value);
            } else {
                var step_source = CreateAutoRangingStep();
                // The source value for the current step index is sampled from the start to stop
                // series.
                step_source.Value = AgS::Primitives.LinearSeries.Sample(Start.Source.Value,
                                                                 Stop.Source.Value,
                                                                 step_count, step_index);
                bias.Compliance = GetCompliance();
                bias.Source     = step_source;
                bias.ComplyToPower(GetPowerCompliance().Value);
            }
            return bias;
        }

        /// <summary>
        /// When a change of source value occurs, the maximum absolute sweep source
        /// that Step command must handle should be updated.
        /// </summary>
        protected
        void ConformStepSourceToSweepRange() {
            // The Step command has to cover the larger magnitude of start and stop. For example,
            // start -3 and stop 2 give 3 in magnitude.
            Step.Source = InstrumentalSetting.AbsMax( Start.Source, Stop.Source );
        }

        protected
        abstract DataModel::IQualifiedDouble CreateAutoRangingStep();

        protected
        abstract DataModel::IQualifiedDouble GetPowerCompliance();

        protected
        abstract void SetPowerCompliance(DataModel::IQualifiedDouble value);

        protected
        abstract DataModel::IQualifiedDouble[] GetPowerCompliances();

        private
        DataModel::IQualifiedDouble GetCompliance() {
            // Zero holds the master compliance value; Start, Stop and Step copy it only while
            // power compliance is zero.
            return Zero.Compliance;
        }

        private
        void SetCompliance(DataModel::IQualifiedDouble value) {
            Zero.Compliance = value;
            // A nonzero power compliance governs the limit instead, so the per-point compliances
            // are left unchanged.
            if (GetPowerCompliance().Value == 0) {
                value = Zero.Compliance;
                Start.Compliance = value;
                Stop.Compliance = value;
                // The step source is refreshed before Step.Compliance is assigned, presumably so
                // the compliance is checked against the current sweep range.
                ConformStepSourceToSweepRange();
                Step.Compliance = value;
            }
        }

        private
        void ConformComplianceToSweepRange() {
            if (GetPowerCompliance().Value == 0) {
                // Zero is given the largest sweep magnitude only for a moment, presumably so its
                // compliance conforms to that range. The finally block always restores its source
                // to 0, even if the assignment throws.
                try { Zero.Source = InstrumentalSetting.AbsMax(Start.Source, Stop.Source); }
                finally { Zero.Source = new DataModel::FullScaleQualifiedDouble(0.0); }
            }
        }

        private
        AKI::LimitationByPolarity GetLimitationByPolarity() {
            return polarityFilter.LimitationByPolarity;
        }

        private
        void SetLimitationByPolarity( AKI::LimitationByPolarity limitationPolarity ) {
            polarityFilter.LimitationByPolarity = limitationPolarity;
            // The existing start and stop values are clipped again so that they obey the new
            // polarity limit at once.
            AbstractStart.Source = polarityFilter.Clip( AbstractStart.Source );
            AbstractStop.Source = polarityFilter.Clip( AbstractStop.Source );
        }

        public
        AgS::Intrinsics.Channel GetChNumInfo() {
            return Start.GetChNumInfo();
        }

        public
        void RegisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            // All three bias settings must be registered with the same common setting, and
            // unregistered symmetrically, so that no callback is left behind.
            Start.RegisterTriggerCountChangedCallbacks(common);
            Stop.RegisterTriggerCountChangedCallbacks(common);
            Step.RegisterTriggerCountChangedCallbacks(common);
        }

        public
        void UnregisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            Start.UnregisterTriggerCountChangedCallbacks(common);
            Stop.UnregisterTriggerCountChangedCallbacks(common);
            Step.UnregisterTriggerCountChangedCallbacks(common);
        }

        protected readonly IStepSetting stepping;
        private PolarityFilter polarityFilter;
    }
}
