/*
 * Keeps the settings of one source-measure unit channel that drives the primary sweep of a tracer
 * test. Subclasses hold the stored values behind the abstract accessors. This class adds locking,
 * null checks, polarity clipping and the log-sweep sign rule around those accessors. Start and
 * stop setters clip the new value through the polarity filter, then may flip the sign of the other
 * end so that both ends share one sign in log mode. CollectSetting sends a filter-off command,
 * then either the fixed current-range pair or the fixed voltage-range pair, then the direct
 * sampler's commands. Read and Write move the sweep values through a set reader or writer.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using DataModelsInterop = Agilent.B1500.DataModels;
using TelbeToInterop = Agilent.B1500.Instrumentation.Models.TelbeTo;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using SpaInterop = Agilent.B1500.Instrumentation.Models.Spa;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    /// <summary>
    /// The interface members are mostly explicit and take the base class's sync lock. The public
    /// OutputVoltageComparison, OutputOrder and ConformToSweepMode members do not take the lock.
    /// </summary>
    public abstract class SmuPrimarySweepChannelSetting
        : ChannelSetting<TelbeToInterop.Primitives.Smu>,
          ISmuPrimarySweepChannelSetting,
          ISmuOperationRangePredicate,
          IOutputOrderPredicate,
          ISmuDirectSamplingOperator,
          ISmuDirectSampling,
          IPolarityFilter
    {
        /// <summary>
        /// The low-pass filter-off command for this channel. CollectSetting adds it first every
        /// time, and GetChNumInfo reads the channel from its buffer.
        /// </summary>
        private Command<TelbeToInterop.Intrinsics.OutpFiltLpasStatOff> flOff;
        /// <summary>
        /// riFixed and riImRange form the current-range pair, and rvFixed and rvVmRange form the
        /// voltage-range pair. CollectSetting sends only one pair, chosen by bMeasVIFlag.
        /// </summary>
        private Command<TelbeToInterop.Intrinsics.SensCurrRangAutoOff> riFixed;
        private Command<TelbeToInterop.Intrinsics.SensCurrRangUpp> riImRange;
        private Command<TelbeToInterop.Intrinsics.SensVoltRangAutoOff> rvFixed;
        private Command<TelbeToInterop.Intrinsics.SensVoltRangUpp> rvVmRange;
        /// <summary>
        /// Supplies the current sweep setting: mode, step count, interlaced step count and
        /// interlacing. It is queried fresh on each use, so a mode change is seen without notifying
        /// this object.
        /// </summary>
        protected readonly ISmuSweepPredicate stepping;
        /// <summary>
        /// The Value switch wraps the sampler the factory created. Every direct-sampling member
        /// goes through it.
        /// </summary>
        private KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch> sampling;
        private PolarityFilter polarityFilter;
        /// <summary>
        /// True means the current-range pair is collected, false means the voltage-range pair.
        /// SetImRange and SetVmRange flip it, and it starts true.
        /// </summary>
        private Boolean bMeasVIFlag;

        /// <summary>
        /// Binds every command buffer to the unit's channel. It throws through ThrowForNull when
        /// stepping or samplerFactory is null, and it asks the factory for a sampler bound to this
        /// context and unit.
        /// </summary>
        protected SmuPrimarySweepChannelSetting(TelbeToInterop.Primitives.ISetupContext context, TelbeToInterop.Primitives.Smu smu, ISmuSweepPredicate stepping, ISmuDirectSamplerFactory samplerFactory)
            : base(context, smu)
        {
            flOff = new Command<TelbeToInterop.Intrinsics.OutpFiltLpasStatOff>();
            flOff.Buffer.Channel = smu.Channel;

            riFixed = new Command<TelbeToInterop.Intrinsics.SensCurrRangAutoOff>();
            riImRange = new Command<TelbeToInterop.Intrinsics.SensCurrRangUpp>();
            riFixed.Buffer.Channel = riImRange.Buffer.Channel = smu.Channel;

            rvFixed = new Command<TelbeToInterop.Intrinsics.SensVoltRangAutoOff>();
            rvVmRange = new Command<TelbeToInterop.Intrinsics.SensVoltRangUpp>();
            rvFixed.Buffer.Channel = rvVmRange.Buffer.Channel = smu.Channel;

            this.stepping = Typesafe.ThrowForNull(stepping);

            // ThrowForNull runs on the factory before Create is called, so a null factory throws
            // instead of causing a null dereference.
            sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(samplerFactory, new SmuDirectSamplingSwitch(Typesafe.ThrowForNull(samplerFactory).Create(context, smu)));

            polarityFilter = new PolarityFilter();
            // The current-range pair is sent until SetVmRange is called.
            bMeasVIFlag = true;
        }

        /// <summary>
        /// The copy constructor clones the command buffers and the polarity filter, and shares the
        /// sweep predicate and the sampler pair with the source. A polarity change through either
        /// copy leaves the other as it was.
        /// </summary>
        protected SmuPrimarySweepChannelSetting(SmuPrimarySweepChannelSetting x)
            : base(x)
        {
            this.flOff = Typesafe.Clone(x.flOff);
            this.riFixed = Typesafe.Clone(x.riFixed);
            this.riImRange = Typesafe.Clone(x.riImRange);
            this.rvFixed = Typesafe.Clone(x.rvFixed);
            this.rvVmRange = Typesafe.Clone(x.rvVmRange);

            this.stepping = x.stepping;

            this.sampling = x.sampling;

            this.polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
            this.bMeasVIFlag = x.bMeasVIFlag;
        }

        /// <summary>
        /// Like the other explicit members, this one locks sync and delegates to an abstract
        /// accessor. ThrowForNull rejects a null value before it reaches the subclass.
        /// </summary>
        DataModelsInterop.IDescriptor ISmuPrimarySweepChannelSetting.SweepRange
        {
            get
            {
                lock (sync)
                {
                    return GetSweepRange();
                }
            }
            set
            {
                lock (sync)
                {
                    SetSweepRange(Typesafe.ThrowForNull(value));
                }
            }
        }

        DataModelsInterop.IDescriptorSet ISmuPrimarySweepChannelSetting.SweepRanges
        {
            get
            {
                lock (sync)
                {
                    return GetSweepRanges();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.Start
        {
            get
            {
                lock (sync)
                {
                    return GetStart();
                }
            }
            set
            {
                lock (sync)
                {
                    // The clipped start becomes the pivot in the conform step, so the value just
                    // entered keeps its sign and the stop may be flipped. For example, in log mode
                    // with start -1 and stop 2, the product is negative and the pivot sign is -1.
                    // The start already matches, so it stays -1, and the stop is multiplied by -1
                    // to become -2.
                    SetStart(polarityFilter.Clip(Typesafe.ThrowForNull(value)));
                    ConformStopToSweepMode();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Starts
        {
            get
            {
                lock (sync)
                {
                    // Offered choices are clipped too, so a list never proposes a start outside
                    // the current polarity limit.
                    return polarityFilter.Clip(GetStarts());
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.Stop
        {
            get
            {
                lock (sync)
                {
                    return GetStop();
                }
            }
            set
            {
                lock (sync)
                {
                    // Mirrors the Start setter: here the new stop is the pivot and the start is
                    // the end that may flip.
                    SetStop(polarityFilter.Clip(Typesafe.ThrowForNull(value)));
                    ConformStartToSweepMode();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Stops
        {
            get
            {
                lock (sync)
                {
                    return polarityFilter.Clip(GetStops());
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.Step
        {
            get
            {
                lock (sync)
                {
                    // Has a value only in linear mode; see GetStep.
                    return GetStep();
                }
            }
        }

        DataModelsInterop.IDescriptor ISmuPrimarySweepChannelSetting.ComplianceRange
        {
            get
            {
                lock (sync)
                {
                    return GetComplianceRange();
                }
            }
            set
            {
                lock (sync)
                {
                    SetComplianceRange(Typesafe.ThrowForNull(value));
                }
            }
        }

        DataModelsInterop.IDescriptorSet ISmuPrimarySweepChannelSetting.ComplianceRanges
        {
            get
            {
                lock (sync)
                {
                    return GetComplianceRanges();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.Compliance
        {
            get
            {
                lock (sync)
                {
                    return GetCompliance();
                }
            }
            set
            {
                lock (sync)
                {
                    SetCompliance(Typesafe.ThrowForNull(value));
                }
            }
        }

        DataModelsInterop.IQualifiedDouble[] ISmuPrimarySweepChannelSetting.Compliances
        {
            get
            {
                lock (sync)
                {
                    return GetCompliances();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.PowerCompliance
        {
            get
            {
                lock (sync)
                {
                    return GetPowerCompliance();
                }
            }
            set
            {
                lock (sync)
                {
                    // After a power compliance change the sign rule is applied with no pivot, so
                    // the end with the larger magnitude decides the polarity.
                    SetPowerCompliance(Typesafe.ThrowForNull(value));
                    ConformSweepRangeToSweepMode();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble[] ISmuPrimarySweepChannelSetting.PowerCompliances
        {
            get
            {
                lock (sync)
                {
                    return GetPowerCompliances();
                }
            }
        }

        DataModelsInterop.IQualifiedDouble ISmuPrimarySweepChannelSetting.OutputVoltageComparison
        {
            get
            {
                lock (sync)
                {
                    return GetOutputVoltageComparison();
                }
            }
            set
            {
                lock (sync)
                {
                    SetOutputVoltageComparison(Typesafe.ThrowForNull(value));
                }
            }
        }

        /// <summary>
        /// Same accessors as the explicit member, but without the lock.
        /// </summary>
        public DataModelsInterop.IQualifiedDouble OutputVoltageComparison
        {
            get
            {
                return GetOutputVoltageComparison();
            }
            set
            {
                SetOutputVoltageComparison(Typesafe.ThrowForNull(value));
            }
        }

        DataModelsInterop.IQualifiedDouble[] ISmuPrimarySweepChannelSetting.OutputVoltageComparisons
        {
            get
            {
                lock (sync)
                {
                    return GetOutputVoltageComparisons();
                }
            }
        }

        public int OutputOrder
        {
            get { return GetOutputOrder(); }
            set { SetOutputOrder(value); }
        }

        /// <summary>
        /// Subclasses adjust the given voltage or current bounds in place.
        /// </summary>
        public abstract void PredicateVRange(ref Double minimum, ref Double maximum);
        public abstract void PredicateIRange(ref Double minimum, ref Double maximum);

        /// <summary>
        /// Yields the start and stop of the interlaced pass; CreateSweepDataGenerator builds its
        /// series from them.
        /// </summary>
        protected abstract void PredicateInterlacedSweepRange(out Double start, out Double stop);

        /// <summary>
        /// Returns the channel held in flOff's buffer, which ConformToUnit rebinds, so it follows
        /// the current unit.
        /// </summary>
        public TelbeToInterop.Intrinsics.Channel GetChNumInfo()
        {
            return flOff.Buffer.Channel;
        }

        bool ISmuDirectSampling.Supporting
        {
            get
            {
                lock (sync)
                {
                    // Reports whether the switch can operate, which is separate from whether
                    // sampling is Enabled.
                    return sampling.Value.Operable;
                }
            }
        }

        bool ISmuDirectSampling.Enabled
        {
            get
            {
                lock (sync)
                {
                    return sampling.Value.Enabled;
                }
            }
            set
            {
                lock (sync)
                {
                    sampling.Value.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Setting, Buffer and Operation all return the same sampler object under different
        /// interfaces, without taking the lock.
        /// </summary>
        ISmuDirectSamplerSetting ISmuDirectSampling.Setting
        {
            get
            {
                return sampling.Value.Sampler;
            }
        }

        ISmuDirectSamplerBuffer<Double, Double> ISmuDirectSampling.Buffer
        {
            get
            {
                return sampling.Value.Sampler;
            }
        }

        /// <summary>
        /// Applies the sign rule with no pivot and without the lock.
        /// </summary>
        public void ConformToSweepMode()
        {
            ConformSweepRangeToSweepMode();
        }

        /// <summary>
        /// Virtual so that a subclass can supply other traits for the fixed-range lookups in
        /// SetImRange and SetVmRange.
        /// </summary>
        protected virtual TelbeToInterop.Primitives.SmuTraits Traits { get { return unit.Traits; } }

        /// <summary>
        /// Both descriptors must be non-null. Decoders and the optional generator come from the
        /// subclass's three-argument CreateDecoders.
        /// </summary>
        public void SelectVI(DataModelsInterop.DatumDescriptor vDatum, DataModelsInterop.DatumDescriptor iDatum, out TelbeToInterop.Intrinsics.Channel channel, out TelbeToInterop.Primitives.ChannelDataDecoder[] decoders, out SpaInterop.Primitives.ChannelDataGenerator generator)
        {
            Typesafe.ThrowForNull(vDatum);
            Typesafe.ThrowForNull(iDatum);

            channel = Unit.Channel;
            decoders = CreateDecoders(vDatum, iDatum, out generator);
        }

        /// <summary>
        /// Returns a single voltage decoder and no generator. SelectI is the current counterpart.
        /// </summary>
        public void SelectV(DataModelsInterop.DatumDescriptor vDatum, out TelbeToInterop.Intrinsics.Channel channel, out TelbeToInterop.Primitives.ChannelDataDecoder[] decoders, out SpaInterop.Primitives.ChannelDataGenerator generator)
        {
            channel = Unit.Channel;
            decoders = new TelbeToInterop.Primitives.ChannelDataDecoder[] { CreateVmDataDecoder(Typesafe.ThrowForNull(vDatum)) };
            generator = null;
        }

        public void SelectI(DataModelsInterop.DatumDescriptor iDatum, out TelbeToInterop.Intrinsics.Channel channel, out TelbeToInterop.Primitives.ChannelDataDecoder[] decoders, out SpaInterop.Primitives.ChannelDataGenerator generator)
        {
            channel = Unit.Channel;
            decoders = new TelbeToInterop.Primitives.ChannelDataDecoder[] { CreateImDataDecoder(Typesafe.ThrowForNull(iDatum)) };
            generator = null;
        }

        public Boolean TestStillness()
        {
            return TestSettingStillness();
        }

        /// <summary>
        /// The read order is deliberate: the polarity limit comes first so that later start and
        /// stop values are clipped against it, and the power compliance and compliance come before
        /// stop and start. The start is cleared to 0 before the stop is set, so that the stop is not
        /// arranged against the start held before the file was read. Elements that are missing in
        /// the file are skipped only for the polarity limit and the voltage comparison. The other
        /// four readers are used without a null check and must be present.
        /// </summary>
        public void Read(XferArgs<Transport.ISetReader, IvTracerSettingXferEntry.SweepChannelEntry> xfer)
        {
            Transport.ISetReader set = null;
            // The channel's set is found by the entry's own name, and each element by its
            // sub-entry name.
            xfer.IO.Get(xfer.Entry.ToString(), ref set);

            Transport.IElementReader<LimitationByPolarity> limitationByPolarity = null;
            set.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);

            // When the element is absent, the limitation already held stays in force.
            if (limitationByPolarity != null)
            {
                // This clips the start and stop already stored right away, before the new ones are
                // read.
                SetLimitationByPolarity(limitationByPolarity.Read(new Transport.EnumParser<LimitationByPolarity>()));
            }

            Transport.IElementReader<DataModelsInterop.IQualifiedDouble> outputVoltageComparison = null;
            set.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);

            if (outputVoltageComparison != null)
            {
                SetOutputVoltageComparison(outputVoltageComparison.Read(new QualifiedDoubleValueParser()));
            }

            Transport.IElementReader<DataModelsInterop.IQualifiedDouble> powerCompliance = null;
            set.Get(xfer.Entry.PowerCompliance.ToString(), ref powerCompliance);

            // Read uses the protected setters, so values from the file skip the polarity clip and
            // the log-mode sign adjustment that the interface setters apply.
            SetPowerCompliance(powerCompliance.Read(new QualifiedDoubleValueParser()));

            Transport.IElementReader<DataModelsInterop.IQualifiedDouble> compliance = null;
            set.Get(xfer.Entry.Compliance.ToString(), ref compliance);

            SetCompliance(compliance.Read(new QualifiedDoubleValueParser()));

            Transport.IElementReader<DataModelsInterop.IQualifiedDouble> stop = null;
            set.Get(xfer.Entry.Stop.ToString(), ref stop);

            // CreateSource(0) gives a zero source value of the subclass's kind.
            SetStart(CreateSource(0));
            SetStop(stop.Read(new QualifiedDoubleValueParser()));

            Transport.IElementReader<DataModelsInterop.IQualifiedDouble> start = null;
            set.Get(xfer.Entry.Start.ToString(), ref start);

            SetStart(start.Read(new QualifiedDoubleValueParser()));
        }

        /// <summary>
        /// The optional entries are written only when they differ from their defaults, a zero
        /// voltage comparison and LimitationByPolarity.NotLimited. This matches Read, which accepts
        /// either one as absent.
        /// </summary>
        public void Write(XferArgs<Transport.ISetWriter, IvTracerSettingXferEntry.SweepChannelEntry> xfer)
        {
            Transport.ISetWriter set = null;
            // The fixed elements are written in the order start, stop, compliance, power
            // compliance, then the two optional elements.
            xfer.IO.Get(xfer.Entry.ToString(), ref set);

            Transport.IElementWriter<DataModelsInterop.IQualifiedDouble> start = null;
            set.Get(xfer.Entry.Start.ToString(), ref start);

            start.Write(new QualifiedDoubleValueTextizer(), GetStart());

            Transport.IElementWriter<DataModelsInterop.IQualifiedDouble> stop = null;
            set.Get(xfer.Entry.Stop.ToString(), ref stop);

            stop.Write(new QualifiedDoubleValueTextizer(), GetStop());

            Transport.IElementWriter<DataModelsInterop.IQualifiedDouble> compliance = null;
            set.Get(xfer.Entry.Compliance.ToString(), ref compliance);

            compliance.Write(new QualifiedDoubleValueTextizer(), GetCompliance());

            Transport.IElementWriter<DataModelsInterop.IQualifiedDouble> powerCompliance = null;
            set.Get(xfer.Entry.PowerCompliance.ToString(), ref powerCompliance);

            powerCompliance.Write(new QualifiedDoubleValueTextizer(), GetPowerCompliance());

            // The comparison is against 0.0f, so only an exact zero counts as the default.
            if (GetOutputVoltageComparison().Value != 0.0f)
            {
                Transport.IElementWriter<DataModelsInterop.IQualifiedDouble> outputVoltageComparison = null;
                set.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref outputVoltageComparison);

                outputVoltageComparison.Write(new QualifiedDoubleValueTextizer(), GetOutputVoltageComparison());
            }

            if (GetLimitationByPolarity() != LimitationByPolarity.NotLimited)
            {
                Transport.IElementWriter<LimitationByPolarity> limitationByPolarity = null;
                set.Get(xfer.Entry.LimitationByPolarity.ToString(), ref limitationByPolarity);

                limitationByPolarity.Write(new Transport.EnumTextizer<LimitationByPolarity>(), GetLimitationByPolarity());
            }
        }

        /// <summary>
        /// Builds a fresh auto-ranging voltage value of 0 from the unit's traits on each call.
        /// </summary>
        protected Agilent.B1500.DataModels.IQualifiedDouble GetOutputVoltageComparison()
        {
            return Unit.Traits.CreateAutoRangingVsValue(0.0f);
        }

        protected void SetOutputVoltageComparison(DataModelsInterop.IQualifiedDouble value)
        {
        }

        protected LimitationByPolarity GetLimitationByPolarity()
        {
            return polarityFilter.LimitationByPolarity;
        }

        /// <summary>
        /// Re-clipping both ends makes the stored start and stop obey the new limit at once, not
        /// only on the next set.
        /// </summary>
        protected void SetLimitationByPolarity(LimitationByPolarity limitationByPolarity)
        {
            polarityFilter.LimitationByPolarity = limitationByPolarity;
            SetStart(polarityFilter.Clip(GetStart()));
            SetStop(polarityFilter.Clip(GetStop()));
        }

        /// <summary>
        /// Always an empty array, so no comparison choices are offered.
        /// </summary>
        protected DataModelsInterop.IQualifiedDouble[] GetOutputVoltageComparisons()
        {
            return new DataModelsInterop.IQualifiedDouble[0];
        }

        /// <summary>
        /// In linear mode the step comes from InstrumentalSetting.GetLinearStep using the stored
        /// start, stop and step count, placed in a fresh auto-ranging step value. Every other mode
        /// gets an invalid qualified double.
        /// </summary>
        protected DataModelsInterop.IQualifiedDouble GetStep()
        {
            ISweepSetting value = stepping.PredicateSweepSetting();
            if (value.Mode is TelbeToInterop.Intrinsics.LinearSweepMode)
            {
                DataModelsInterop.IQualifiedDouble step = CreateAutoRangingStep();
                step.Value = InstrumentalSetting.GetLinearStep(GetStart().Value, GetStop().Value, value.StepCount);
                return step;
            }
            return InstrumentalSetting.CreateInvalidQualifiedDouble();
        }

        protected TelbeToInterop.Primitives.ChannelDataDecoder CreateVmDataDecoder(DataModelsInterop.DatumDescriptor vDatum)
        {
            return Unit.CreateVmDataDecoder(vDatum);
        }

        protected TelbeToInterop.Primitives.ChannelDataDecoder CreateImDataDecoder(DataModelsInterop.DatumDescriptor iDatum)
        {
            return Unit.CreateImDataDecoder(iDatum);
        }

        /// <summary>
        /// The forced series of the pass being sent: its start and stop, its mode and its step count.
        /// </summary>
        protected SpaInterop.Primitives.ChannelDataGenerator CreateSweepDataGenerator(DataModelsInterop.DatumDescriptor datum)
        {
            Double start, stop;
            // The generator uses InterlacedStepCount, not StepCount, together with the interlaced
            // start and stop.
            PredicateInterlacedSweepRange(out start, out stop);
            ISweepSetting value = stepping.PredicateSweepSetting();
            return new TelbeToInterop.Primitives.SmuSweepDataGenerator(datum, value.Mode, value.InterlacedStepCount, start, stop);
        }

        /// <summary>
        /// Narrows start and stop in place. The exponential predicate is used for log mode and the
        /// linear one for every other mode, each given the step count and interlacing.
        /// </summary>
        protected void PredicateInterlacedRange(ref Double start, ref Double stop)
        {
            ISweepSetting value = stepping.PredicateSweepSetting();
            if (value.Mode is TelbeToInterop.Intrinsics.LogSweepMode)
            {
                ExponentialInterlacedSweepRangePredicate predicate = new ExponentialInterlacedSweepRangePredicate();
                predicate.Predicate(value.StepCount, value.Interlacing, ref start, ref stop);
            }
            else
            {
                LinearInterlacedSweepRangePredicate predicate = new LinearInterlacedSweepRangePredicate();
                predicate.Predicate(value.StepCount, value.Interlacing, ref start, ref stop);
            }
        }

        /// <summary>
        /// Copies values through the protected setters in the same order Read uses, power
        /// compliance and compliance before stop and start. No clip or sign rule is applied. The
        /// sweep range and output order follow.
        /// </summary>
        protected static void Adopt(SmuPrimarySweepChannelSetting adopter, SmuPrimarySweepChannelSetting adoptee)
        {
            adopter.SetPowerCompliance(adoptee.GetPowerCompliance());
            adopter.SetCompliance(adoptee.GetCompliance());
            adopter.SetStop(adoptee.GetStop());
            adopter.SetStart(adoptee.GetStart());

            adopter.SetSweepRange(adoptee.GetSweepRange());
            adopter.SetOutputOrder(adoptee.GetOutputOrder());
        }

        /// <summary>
        /// The command order is: filter off, then one range pair, then whatever the sampler adds.
        /// For example, after SetVmRange(2.0) the flag is false and rvFixed with rvVmRange are
        /// sent, until SetImRange switches back.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            commands.Add(flOff);
            if (bMeasVIFlag)
            {
                commands.Add(riFixed);
                commands.Add(riImRange);
            }
            else
            {
                commands.Add(rvFixed);
                commands.Add(rvVmRange);
            }
            sampling.Value.Sampler.Collect(commands);
        }

        /// <summary>
        /// flOff is replaced by a new command on the new channel. The range commands are rebound
        /// but keep their range values, and the sampler switch is reassigned to the unit.
        /// </summary>
        protected override void ConformToUnit(TelbeToInterop.Primitives.Smu unit)
        {
            flOff = new Command<TelbeToInterop.Intrinsics.OutpFiltLpasStatOff>();
            flOff.Buffer.Channel = unit.Channel;
            riFixed.Buffer.Channel = riImRange.Buffer.Channel = unit.Channel;
            rvFixed.Buffer.Channel = rvVmRange.Buffer.Channel = unit.Channel;
            sampling.Value.Assign(unit);
        }

        public abstract void Recover();

        ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation
        {
            get { return sampling.Value.Sampler; }
        }

        /// <summary>
        /// Suspend and Resume act on the switch without the lock and return this so that calls can
        /// be chained.
        /// </summary>
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend()
        {
            sampling.Value.Suspend();
            return this;
        }

        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume()
        {
            sampling.Value.Resume();
            return this;
        }

        LimitationByPolarity IPolarityFilter.LimitationByPolarity
        {
            get
            {
                lock (sync)
                {
                    return GetLimitationByPolarity();
                }
            }
            set
            {
                lock (sync)
                {
                    SetLimitationByPolarity(value);
                }
            }
        }

        /// <summary>
        /// Stores the boundary value of the fixed current range the traits pick for value, and
        /// selects the current pair for CollectSetting.
        /// </summary>
        protected void SetImRange(Double value)
        {
            riImRange.Buffer.Range = Traits.GetImFixedRanging(value).BoundaryValue;
            bMeasVIFlag = true;
        }

        protected void SetVmRange(Double value)
        {
            rvVmRange.Buffer.Range = Traits.GetVmFixedRanging(value).BoundaryValue;
            bMeasVIFlag = false;
        }

        private void ConformStartToSweepMode()
        {
            ConformSweepRangeToSweepMode(GetStop());
        }

        private void ConformStopToSweepMode()
        {
            ConformSweepRangeToSweepMode(GetStart());
        }

        private void ConformSweepRangeToSweepMode()
        {
            ConformSweepRangeToSweepMode(null);
        }

        /// <summary>
        /// Only log mode is touched; other modes return at once. When no pivot is given, the sign
        /// of the end with the larger magnitude is used. For example, with start 0 and stop -3 the
        /// polarity is -1. A zero start then takes the value of CreateSource(-1), and a stop whose
        /// sign matches that value is left alone.
        /// </summary>
        private void ConformSweepRangeToSweepMode(DataModelsInterop.IQualifiedDouble pivot)
        {
            ISweepSetting value = stepping.PredicateSweepSetting();
            if ((value.Mode is TelbeToInterop.Intrinsics.LogSweepMode) == false)
            {
                return;
            }

            DataModelsInterop.IQualifiedDouble start = GetStart();
            DataModelsInterop.IQualifiedDouble stop = GetStop();
            // A positive product means both ends are nonzero with the same sign. A zero end or
            // opposite signs fall through to be adjusted.
            if ((start.Value * stop.Value) > 0.0f)
            {
                return;
            }

            var polar = pivot != null ? Math.Sign(pivot.Value) : (Math.Abs(start.Value) < Math.Abs(stop.Value) ? Math.Sign(stop.Value) : Math.Sign(start.Value));
            // A polarity of 0, from a zero pivot or both ends zero, falls back to +1.
            pivot = CreateSource(polar == 0 ? +1 : polar);
            // AlterSign changes the object that GetStart returned in place. SetStart writes it
            // back, and only when something changed.
            if (AlterSign(start, pivot))
            {
                SetStart(start);
            }
            if (AlterSign(stop, pivot))
            {
                SetStop(stop);
            }
        }

        /// <summary>
        /// The abstract accessors hold the actual values; everything above reaches stored state
        /// only through them.
        /// </summary>
        protected abstract int GetOutputOrder();

        protected abstract void SetOutputOrder(int value);

        protected abstract DataModelsInterop.IDescriptor GetSweepRange();

        protected abstract void SetSweepRange(DataModelsInterop.IDescriptor value);

        protected abstract DataModelsInterop.IDescriptorSet GetSweepRanges();

        protected abstract DataModelsInterop.IQualifiedDouble GetStart();

        protected abstract void SetStart(DataModelsInterop.IQualifiedDouble value);

        protected abstract DataModelsInterop.IQualifiedDouble[] GetStarts();

        protected abstract DataModelsInterop.IQualifiedDouble GetStop();

        protected abstract void SetStop(DataModelsInterop.IQualifiedDouble value);

        protected abstract DataModelsInterop.IQualifiedDouble[] GetStops();

        protected abstract DataModelsInterop.IQualifiedDouble CreateAutoRangingStep();

        /// <summary>
        /// Called with 0 by Read and with +1 or -1 by the sign rule.
        /// </summary>
        protected abstract DataModelsInterop.IQualifiedDouble CreateSource(Int32 count);

        protected abstract DataModelsInterop.IDescriptor GetComplianceRange();

        protected abstract void SetComplianceRange(DataModelsInterop.IDescriptor value);

        protected abstract DataModelsInterop.IDescriptorSet GetComplianceRanges();

        protected abstract DataModelsInterop.IQualifiedDouble GetCompliance();

        protected abstract void SetCompliance(DataModelsInterop.IQualifiedDouble value);

        protected abstract DataModelsInterop.IQualifiedDouble[] GetCompliances();

        protected abstract DataModelsInterop.IQualifiedDouble GetPowerCompliance();

        protected abstract void SetPowerCompliance(DataModelsInterop.IQualifiedDouble value);

        protected abstract DataModelsInterop.IQualifiedDouble[] GetPowerCompliances();

        /// <summary>
        /// SelectVI uses the overload with the generator out parameter.
        /// </summary>
        protected abstract Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ChannelDataDecoder[] CreateDecoders(
            Agilent.B1500.DataModels.DatumDescriptor vDatum,
            Agilent.B1500.DataModels.DatumDescriptor iDatum);

        protected abstract Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ChannelDataDecoder[] CreateDecoders(
            Agilent.B1500.DataModels.DatumDescriptor vDatum,
            Agilent.B1500.DataModels.DatumDescriptor iDatum,
            out Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator source);

        protected abstract Boolean TestSettingStillness();

        #region Helpers

        /// <summary>
        /// Returns false and leaves the value when it already has the pivot's sign. A zero takes
        /// the pivot's value, and any other value is negated. For example, 2 against a negative
        /// pivot becomes -2 and true is returned.
        /// </summary>
        private static Boolean AlterSign(DataModelsInterop.IQualifiedDouble value, DataModelsInterop.IQualifiedDouble pivot)
        {
            if ((value.Value * pivot.Value) > 0.0f)
            {
                return false;
            }

            if (value.Value == 0.0f)
            {
                value.Value = pivot.Value;
            }
            else
            {
                value.Value *= -1;
            }
            return true;
        }

        #endregion
    }
}
