/*
 * Holds the constant-bias settings of one SMU channel and turns them into cached instrument
 * commands. Derived classes store source, compliance, their ranges and output order behind
 * abstract getters and setters. This class wraps those in interface members that lock on the
 * shared sync object, pass source values through a polarity filter, and read or write them through
 * set readers and writers. CollectSetting gathers, in order, the filter-off command, one
 * measurement range pair, the direct sampler's commands and five trigger commands. Trigger counts
 * follow a sweep setting through its TriggerCountChanged event, and ConformToUnit points every
 * command at a new unit's channel.
 */
using System;
using System.Collections.Generic;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Library;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Channel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel;
    using ChannelDataDecoder = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ChannelDataDecoder;
    using ChannelDataGenerator = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator;
    using ISetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ISetupContext;
    using ISetReader = Agilent.B1500.Transport.ISetReader;
    using ISetWriter = Agilent.B1500.Transport.ISetWriter;
    using ISmuBiasChannelSetting = TracerTest.ServiceInterface.ISmuBiasChannelSetting;
    using ISmuDirectSampling = TracerTest.ServiceInterface.ISmuDirectSampling;
    using ISmuDirectSamplerSetting = TracerTest.ServiceInterface.ISmuDirectSamplerSetting;
    using IPolarityFilter = TracerTest.ServiceInterface.IPolarityFilter;
    using ISmuDirectSamplerBuffer = TracerTest.ServiceInterface.ISmuDirectSamplerBuffer<double, double>;
    using LimitationByPolarity = TracerTest.ServiceInterface.LimitationByPolarity;
    using Smu = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.Smu;

    public abstract class SmuBiasChannelSetting : ChannelSetting<Smu>, ISmuBiasChannelSetting,
        ISmuOperationRangePredicate, IOutputOrderPredicate, ISmuDirectSamplingOperator, ISmuDirectSampling, IPolarityFilter
    {
        /// <summary>
        /// Groups the five per-channel trigger commands so that the constructors, CollectSetting
        /// and ConformToUnit handle them as one set; SetTriggerCount changes only the tac and ttc
        /// counts.
        /// </summary>
        private struct TriggerParam
        {
            public Command<SourFuncTrigContOn> trigContOn;
            public Command<ArmAcqCoun> aac;
            public Command<ArmTranCoun> atc;
            public Command<TrigAcqCoun> tac;
            public Command<TrigTranCoun> ttc;
        }

        private Command<OutpFiltLpasStatOff> flOff;
        private Command<SensCurrRangAutoOff> riFixed;
        private Command<SensCurrRangUpp> riImRange;
        private Command<SensVoltRangAutoOff> rvFixed;
        private Command<SensVoltRangUpp> rvVmRange;
        /// <summary>
        /// Key is the factory given to the constructor and Value is the switch around the sampler
        /// it created; every sampling member here works through Value only.
        /// </summary>
        private KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch> sampling;
        private PolarityFilter polarityFilter;
        /// <summary>
        /// Selects which measurement range pair CollectSetting sends: true means the current pair
        /// (riFixed, riImRange), false the voltage pair (rvFixed, rvVmRange).
        /// </summary>
        private bool bMeasVIFlag;
        private TriggerParam trigCond;

        #region predicates

        /// <summary>
        /// Implemented by derived classes; the bounds go in and come back out through the ref
        /// parameters.
        /// </summary>
        public abstract void PredicateVRange(ref double minimum, ref double maximum);

        public abstract void PredicateIRange(ref double minimum, ref double maximum);

        #endregion

        /// <summary>
        /// Every command is addressed to smu.Channel here, and ConformToUnit later retargets the
        /// same set when the unit changes.
        /// </summary>
        protected SmuBiasChannelSetting(ISetupContext context, Smu smu, ISmuDirectSamplerFactory samplerFactory)
            : base(context, smu)
        {
            this.flOff = new Command<OutpFiltLpasStatOff>();
            this.flOff.Buffer.Channel = smu.Channel;

            this.riFixed = new Command<SensCurrRangAutoOff>();
            this.riImRange = new Command<SensCurrRangUpp>();

            this.riFixed.Buffer.Channel = this.riImRange.Buffer.Channel = smu.Channel;

            this.rvFixed = new Command<SensVoltRangAutoOff>();
            this.rvVmRange = new Command<SensVoltRangUpp>();

            this.rvFixed.Buffer.Channel = this.rvVmRange.Buffer.Channel = smu.Channel;

            // Typesafe.ThrowForNull rejects a null factory before Create runs, so no sampler is
            // built for it.
            this.sampling = new KeyValuePair<ISmuDirectSamplerFactory, SmuDirectSamplingSwitch>(samplerFactory,
                new SmuDirectSamplingSwitch(Typesafe.ThrowForNull(samplerFactory).Create(
                    context, unit)));

            this.polarityFilter = new PolarityFilter();

            this.trigCond = new TriggerParam();
            this.trigCond.trigContOn = new Command<SourFuncTrigContOn>();
            this.trigCond.aac = new Command<ArmAcqCoun>();
            this.trigCond.atc = new Command<ArmTranCoun>();
            this.trigCond.tac = new Command<TrigAcqCoun>();
            this.trigCond.ttc = new Command<TrigTranCoun>();
            this.trigCond.trigContOn.Buffer.Channel = this.trigCond.aac.Buffer.Channel = this.trigCond.atc.Buffer.Channel =
                this.trigCond.tac.Buffer.Channel = this.trigCond.ttc.Buffer.Channel = smu.Channel;

            // Starts true, so the current range pair is sent until SetVmRange is first called.
            this.bMeasVIFlag = true;
        }

        /// <summary>
        /// The polarity filter is rebuilt with only its LimitationByPolarity copied, and
        /// bMeasVIFlag carries over so the copy sends the same range pair as the source setting.
        /// </summary>
        protected SmuBiasChannelSetting(SmuBiasChannelSetting x) : base(x)
        {
            this.flOff = x.flOff.Clone();
            this.riFixed = x.riFixed.Clone();
            this.riImRange = x.riImRange.Clone();
            this.rvFixed = x.rvFixed.Clone();
            this.rvVmRange = x.rvVmRange.Clone();
            this.sampling = x.sampling;
            this.polarityFilter = new PolarityFilter { LimitationByPolarity = x.polarityFilter.LimitationByPolarity };
            // The copy shares only the sampling switch with the source; its commands and polarity
            // filter are its own, so a change to one setting's trigger counts, unit or polarity
            // limit leaves the other as it was.
            this.trigCond.trigContOn = x.trigCond.trigContOn.Clone();
            this.trigCond.aac = x.trigCond.aac.Clone();
            this.trigCond.atc = x.trigCond.atc.Clone();
            this.trigCond.tac = x.trigCond.tac.Clone();
            this.trigCond.ttc = x.trigCond.ttc.Clone();
            this.bMeasVIFlag = x.bMeasVIFlag;
        }

        #region ISmuBiasChannelSetting

        IDescriptor ISmuBiasChannelSetting.SourceRange
        {
            get
            {
                // The explicit interface members below take the sync lock around each abstract
                // call; the public Source, Compliance, OutputVoltageComparison and OutputOrder
                // properties call the same methods without it.
                lock (this.sync)
                    return this.GetSourceRange();
            }
            set
            {
                lock (this.sync)
                    this.SetSourceRange(Typesafe.ThrowForNull(value));
            }
        }

        protected abstract IDescriptor GetSourceRange();

        protected abstract void SetSourceRange(IDescriptor value);

        IDescriptorSet ISmuBiasChannelSetting.SourceRanges
        {
            get
            {
                lock (this.sync)
                    return this.GetSourceRanges();
            }
        }

        protected abstract IDescriptorSet GetSourceRanges();

        IQualifiedDouble ISmuBiasChannelSetting.Source
        {
            get
            {
                lock (this.sync)
                    return this.GetSource();
            }
            set
            {
                lock (this.sync)
                    this.SetSource(polarityFilter.Clip(Typesafe.ThrowForNull(value)));
            }
        }
        /// <summary>
        /// Unlike the interface setter, this one takes no lock and hands the value to SetSource
        /// without running it through the polarity filter.
        /// </summary>
        public IQualifiedDouble Source
        {
            get { return this.GetSource(); }
            set { this.SetSource(Typesafe.ThrowForNull(value)); }

        }

        protected abstract IQualifiedDouble GetSource();

        protected abstract void SetSource(IQualifiedDouble value);

        IQualifiedDouble[] ISmuBiasChannelSetting.Sources
        {
            get
            {
                // The derived class's list goes through the same polarity filter as set values
                // before it is returned.
                lock (this.sync)
                    return this.polarityFilter.Clip(this.GetSources());
            }
        }

        protected abstract IQualifiedDouble[] GetSources();

        IDescriptor ISmuBiasChannelSetting.ComplianceRange
        {
            get
            {
                lock (this.sync)
                    return this.GetComplianceRange();
            }
            set
            {
                lock (this.sync)
                    this.SetComplianceRange(Typesafe.ThrowForNull(value));
            }
        }

        protected abstract IDescriptor GetComplianceRange();

        protected abstract void SetComplianceRange(IDescriptor value);

        IDescriptorSet ISmuBiasChannelSetting.ComplianceRanges
        {
            get
            {
                lock (this.sync)
                    return this.GetComplianceRanges();
            }
        }

        protected abstract IDescriptorSet GetComplianceRanges();

        IQualifiedDouble ISmuBiasChannelSetting.Compliance
        {
            get
            {
                lock (this.sync)
                    return this.GetCompliance();
            }
            set
            {
                lock (this.sync)
                    this.SetCompliance(Typesafe.ThrowForNull(value));
            }
        }
        public IQualifiedDouble Compliance
        {
            get { return this.GetCompliance(); }
            set { this.SetCompliance(Typesafe.ThrowForNull(value)); }

        }

        protected abstract IQualifiedDouble GetCompliance();

        protected abstract void SetCompliance(IQualifiedDouble value);

        IQualifiedDouble[] ISmuBiasChannelSetting.Compliances
        {
            get
            {
                lock (this.sync)
                    return this.GetCompliances();
            }
        }

        protected abstract IQualifiedDouble[] GetCompliances();

        IQualifiedDouble ISmuBiasChannelSetting.OutputVoltageComparison
        {
            get
            {
                lock (this.sync)
                    return this.GetOutputVoltageComparison();
            }
            set
            {
                lock (this.sync)
                    this.SetOutputVoltageComparison(Typesafe.ThrowForNull(value));
            }

        }
        public IQualifiedDouble OutputVoltageComparison
        {
            get { return this.GetOutputVoltageComparison(); }
            set { this.SetOutputVoltageComparison(Typesafe.ThrowForNull(value)); }
        }

        IQualifiedDouble[] ISmuBiasChannelSetting.OutputVoltageComparisons
        {
            get
            {
                lock (this.sync)
                    return this.GetOutputVoltageComparisons();
            }
        }

        /// <summary>
        /// Has no lock, unlike the interface members; derived classes hold the value.
        /// </summary>
        public int OutputOrder
        {
            get { return this.GetOutputOrder(); }
            set { this.SetOutputOrder(value); }
        }
        protected abstract int GetOutputOrder();

        protected abstract void SetOutputOrder(int value);

        bool ISmuDirectSampling.Supporting
        {
            get
            {
                // Reports whether the sampling switch can operate at all; Enabled below turns it
                // on or off under the lock.
                lock (this.sync)
                    return this.sampling.Value.Operable;
            }
        }
        bool ISmuDirectSampling.Enabled
        {
            get
            {
                lock (this.sync)
                    return this.sampling.Value.Enabled;
            }
            set
            {
                lock (this.sync)
                    this.sampling.Value.Enabled = value;
            }
        }
        ISmuDirectSamplerSetting ISmuDirectSampling.Setting
        {
            // Setting, Buffer and the operator's Operation all return the same sampler object, and
            // none of them takes the lock.
            get { return this.sampling.Value.Sampler; }
        }
        ISmuDirectSamplerBuffer ISmuDirectSampling.Buffer
        {
            get { return this.sampling.Value.Sampler; }
        }
        public bool TestStillness()
        {
            return this.TestSettingStillness();
        }

        protected abstract bool TestSettingStillness();

        /// <summary>
        /// Both datums must be non-null; the channel comes from the current unit, and the decoders
        /// and generator come from the derived class's CreateDecoders overload.
        /// </summary>
        public void SelectVI(DatumDescriptor vDatum, DatumDescriptor iDatum,
            out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator)
        {
            Typesafe.ThrowForNull(vDatum);
            Typesafe.ThrowForNull(iDatum);

            channel = this.Unit.Channel;
            decoders = this.CreateDecoders(vDatum, iDatum, out generator);
        }

        protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum);

        protected abstract ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum,
            out ChannelDataGenerator source);

        /// <summary>
        /// Gives a single voltage decoder built by the unit and no generator; SelectI does the same
        /// for current.
        /// </summary>
        public void SelectV(DatumDescriptor vDatum, out Channel channel, out ChannelDataDecoder[] decoders,
            out ChannelDataGenerator generator)
        {
            channel = this.Unit.Channel;
            decoders = new ChannelDataDecoder[] { this.CreateVmDataDecoder(Typesafe.ThrowForNull(vDatum)) };
            generator = null;
        }

        public void SelectI(DatumDescriptor iDatum, out Channel channel, out ChannelDataDecoder[] decoders,
            out ChannelDataGenerator generator)
        {
            channel = this.Unit.Channel;
            decoders = new ChannelDataDecoder[] { this.CreateImDataDecoder(Typesafe.ThrowForNull(iDatum)) };
            generator = null;
        }

        /// <summary>
        /// The sign of power is dropped, so -0.2 is treated as 0.2; a power of zero leaves the
        /// compliance unchanged.
        /// </summary>
        public void ComplyToPower(double power)
        {
            power = Math.Abs(power);
            if (power > 0) this.ConformToPower(power);
        }

        #endregion

        #region XferImpl

        /// <summary>
        /// Finds the channel's set by the entry name, reads Source and Compliance unconditionally,
        /// then reads the other two entries only when present. Source is stored without the filter,
        /// but the limitation is read last, and SetLimitationByPolarity refilters the current
        /// source, so the loaded source ends up filtered by the loaded limit.
        /// </summary>
        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ConstantChannelEntry> xfer)
        {
            ISetReader srChannel = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref srChannel);

            IElementReader<IQualifiedDouble> erSource = null;
            srChannel.Get(xfer.Entry.Source.ToString(), ref erSource);
            SetSource(erSource.Read(new QualifiedDoubleValueParser()));

            IElementReader<IQualifiedDouble> erCompliance = null;
            srChannel.Get(xfer.Entry.Compliance.ToString(), ref erCompliance);
            SetCompliance(erCompliance.Read(new QualifiedDoubleValueParser()));

            IElementReader<IQualifiedDouble> erOutputVoltageComparison = null;
            srChannel.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref erOutputVoltageComparison);
            // The output voltage comparison entry is optional, and a missing one leaves the
            // current value in place.
            if (erOutputVoltageComparison != null)
                SetOutputVoltageComparison(erOutputVoltageComparison.Read(new QualifiedDoubleValueParser()));

            IElementReader<LimitationByPolarity> erLimitationByPolarity = null;
            srChannel.Get(xfer.Entry.LimitationByPolarity.ToString(), ref erLimitationByPolarity);
            if (erLimitationByPolarity != null)
                SetLimitationByPolarity(erLimitationByPolarity.Read(new EnumParser<LimitationByPolarity>()));
        }

        /// <summary>
        /// Mirrors Read: source and compliance are always written under the channel's set, while
        /// the output voltage comparison is written only when its value is nonzero.
        /// </summary>
        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ConstantChannelEntry> xfer)
        {
            ISetWriter swChannel = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref swChannel);

            IElementWriter<IQualifiedDouble> ewSource = null;
            swChannel.Get(xfer.Entry.Source.ToString(), ref ewSource);
            ewSource.Write(new QualifiedDoubleValueTextizer(), GetSource());

            IElementWriter<IQualifiedDouble> ewCompliance = null;
            swChannel.Get(xfer.Entry.Compliance.ToString(), ref ewCompliance);
            ewCompliance.Write(new QualifiedDoubleValueTextizer(), GetCompliance());

            if (GetOutputVoltageComparison().Value != 0)
            {
                IElementWriter<IQualifiedDouble> ewOutputVoltageComparison = null;
                swChannel.Get(xfer.Entry.OutputVoltageComparison.ToString(), ref ewOutputVoltageComparison);
                ewOutputVoltageComparison.Write(new QualifiedDoubleValueTextizer(), GetOutputVoltageComparison());
            }
            // A polarity limit of NotLimited is not written, and Read accepts the missing entry, so
            // files without the entry load with the filter unchanged.
            if (GetLimitationByPolarity() != LimitationByPolarity.NotLimited)
            {
                IElementWriter<LimitationByPolarity> ewLimitationByPolarity = null;
                swChannel.Get(xfer.Entry.LimitationByPolarity.ToString(), ref ewLimitationByPolarity);
                ewLimitationByPolarity.Write(new EnumTextizer<LimitationByPolarity>(), GetLimitationByPolarity());
            }
        }

        #endregion

        /// <summary>
        /// Virtual so a derived class can supply other traits; SetImRange and SetVmRange go through
        /// this property, while GetOutputVoltageComparison reads Unit.Traits directly.
        /// </summary>
        protected virtual SmuTraits Traits
        {
            get { return this.Unit.Traits; }
        }
        #region InstrumentaSetting

        /// <summary>
        /// Commands go out in a fixed order: filter off, one range pair, the sampler's own
        /// commands, then the trigger commands.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            commands.Add(this.flOff);
            // Only one measurement range pair is sent: the current range when SetImRange was
            // called last, the voltage range when SetVmRange was called last.
            if (bMeasVIFlag)
            {
                commands.Add(this.riFixed);
                commands.Add(this.riImRange);
            }
            else
            {
                commands.Add(this.rvFixed);
                commands.Add(this.rvVmRange);
            }
            // The sampler adds its commands between the range pair and the trigger commands,
            // whether or not sampling is enabled here.
            this.sampling.Value.Sampler.Collect(commands);

            AddTriggerCommands(commands, trigCond);
        }

        /// <summary>
        /// Compares the buffers of the five trigger commands pairwise and stops at the first
        /// mismatch.
        /// </summary>
        private bool TriggerParamBufferEquals(TriggerParam srcX, TriggerParam srcY)
        {
            return srcX.trigContOn.BufferEquals(srcY.trigContOn)
            && srcX.aac.BufferEquals(srcY.aac)
            && srcX.atc.BufferEquals(srcY.atc)
            && srcX.tac.BufferEquals(srcY.tac)
            && srcX.ttc.BufferEquals(srcY.ttc);
        }

        /// <summary>
        /// The five trigger commands are always appended in this order: continuous trigger, arm
        /// acquire, arm transient, trigger acquire, trigger transient.
        /// </summary>
        private void AddTriggerCommands(List<ICommandCache> commands, TriggerParam param)
        {
            commands.Add(param.trigContOn);
            commands.Add(param.aac);
            commands.Add(param.atc);
            commands.Add(param.tac);
            commands.Add(param.ttc);
        }

        /// <summary>
        /// flOff is replaced by a fresh command for the new channel, while the range and trigger
        /// commands keep their buffers and only change channel, so ranges and trigger counts
        /// survive a unit change; the sampler is reassigned to the new unit.
        /// </summary>
        protected override void ConformToUnit(Smu unit)
        {
            this.flOff = new Command<OutpFiltLpasStatOff>();
            this.flOff.Buffer.Channel = unit.Channel;

            this.riFixed.Buffer.Channel = this.riImRange.Buffer.Channel = unit.Channel;
            this.rvFixed.Buffer.Channel = this.rvVmRange.Buffer.Channel = unit.Channel;

            this.sampling.Value.Assign(unit);
            this.trigCond.trigContOn.Buffer.Channel = this.trigCond.aac.Buffer.Channel = this.trigCond.atc.Buffer.Channel =
                this.trigCond.tac.Buffer.Channel = this.trigCond.ttc.Buffer.Channel = unit.Channel;
        }

        /// <summary>
        /// Works out the compliance that the power limit allows at the present source. For example,
        /// with power 0.1, source 2 and compliance 0.1, the limit becomes |0.1 / 2| = 0.05, which
        /// is smaller, so the compliance is set to 0.05.
        /// </summary>
        protected virtual void ConformToPower(double power)
        {
            var compliance = this.GetCompliance();
            double limit = compliance.Value;

            this.ConformToPower(power, this.GetSource().Value, ref limit);

            // The compliance is only ever lowered. With a source of 0 the limit stays equal to the
            // old compliance and nothing is set; a new limit is non-negative, so a negative
            // compliance becomes positive when it is replaced.
            if (Math.Abs(limit) < Math.Abs(compliance.Value))
            {
                compliance.Value = limit;
                this.SetCompliance(compliance);
            }
        }

        protected ChannelDataDecoder CreateVmDataDecoder(DatumDescriptor vDatum)
        {
            return this.Unit.CreateVmDataDecoder(vDatum);
        }

        protected ChannelDataDecoder CreateImDataDecoder(DatumDescriptor iDatum)
        {
            return this.Unit.CreateImDataDecoder(iDatum);
        }

        /// <summary>
        /// A zero source leaves compliance as passed in, which avoids a division by zero;
        /// otherwise, for example, power 0.1 and source -2 give 0.05.
        /// </summary>
        protected void ConformToPower(double power, double source, ref double compliance)
        {
            if (source != 0) compliance = Math.Abs(power / source);
        }

        /// <summary>
        /// Returns a new auto-ranging voltage value of 0 from the unit's traits on each call.
        /// </summary>
        protected IQualifiedDouble GetOutputVoltageComparison()
        {
            return Unit.Traits.CreateAutoRangingVsValue(0);
        }
        protected void SetOutputVoltageComparison(IQualifiedDouble value)
        {
            SmuTraits traits = Unit.Traits;
        }

        protected LimitationByPolarity GetLimitationByPolarity()
        {
            return this.polarityFilter.LimitationByPolarity;
        }

        /// <summary>
        /// The new limit is applied to the stored source at once: the current source is passed
        /// through the filter and written back through SetSource.
        /// </summary>
        protected void SetLimitationByPolarity(LimitationByPolarity limitationByPolarity)
        {
            this.polarityFilter.LimitationByPolarity = limitationByPolarity;
            this.SetSource(this.polarityFilter.Clip(GetSource()));
        }

        /// <summary>
        /// Returns a new empty array on each call.
        /// </summary>
        protected IQualifiedDouble[] GetOutputVoltageComparisons()
        {
            return new IQualifiedDouble[] { };
        }

        LimitationByPolarity IPolarityFilter.LimitationByPolarity
        {
            get
            {
                lock (this.sync)
                    return this.GetLimitationByPolarity();
            }
            set
            {
                lock (this.sync)
                    this.SetLimitationByPolarity(value);
            }
        }

        /// <summary>
        /// Copies compliance, source, source range and output order, in that order, through the
        /// abstract methods without locking either setting; the polarity limit, measurement ranges
        /// and trigger counts are not copied.
        /// </summary>
        protected static void Adopt(SmuBiasChannelSetting adopter, SmuBiasChannelSetting adoptee)
        {
            adopter.SetCompliance(adoptee.GetCompliance());
            adopter.SetSource(adoptee.GetSource());
            adopter.SetSourceRange(adoptee.GetSourceRange());
            adopter.SetOutputOrder(adoptee.GetOutputOrder());
        }

        #endregion

        #region ISmuDirectSamplingOperator

        ISmuDirectSamplerOperation ISmuDirectSamplingOperator.Operation
        {
            get { return this.sampling.Value.Sampler; }
        }

        /// <summary>
        /// Suspend and Resume act on the shared sampling switch and return this so calls can be
        /// chained.
        /// </summary>
        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Suspend()
        {
            this.sampling.Value.Suspend();
            return this;
        }

        ISmuDirectSamplingOperator ISmuDirectSamplingOperator.Resume()
        {
            this.sampling.Value.Resume();
            return this;
        }

        #endregion

        /// <summary>
        /// Reads the channel from flOff, which ConformToUnit recreates for each new unit, so it
        /// reports the channel of the unit last assigned.
        /// </summary>
        public Channel GetChNumInfo()
        {
            return flOff.Buffer.Channel;
        }

        /// <summary>
        /// Each call adds another handler, so registering twice makes SetTriggerCount run twice per
        /// event; Unregister removes one registration, so calls should come in pairs.
        /// </summary>
        public void RegisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting sweepCommon)
        {
            sweepCommon.TriggerCountChanged += this.SetTriggerCount;
        }

        public void UnregisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting sweepCommon)
        {
            sweepCommon.TriggerCountChanged -= this.SetTriggerCount;
        }

        /// <summary>
        /// Sets only the acquire and transient trigger counts, leaving the arm counts and the
        /// continuous trigger command unchanged; SetTriggerCount(11) makes both tac and ttc 11.
        /// </summary>
        public void SetTriggerCount(int value)
        {
            this.trigCond.tac.Buffer.Count
            = this.trigCond.ttc.Buffer.Count = value;
        }
        /// <summary>
        /// The requested value is replaced by the boundary value of the fixed current range that
        /// Traits picks for it, and the current range pair becomes the one CollectSetting sends.
        /// </summary>
        protected void SetImRange(double value)
        {
            this.riImRange.Buffer.Range = this.Traits.GetImFixedRanging(value).BoundaryValue;
            bMeasVIFlag = true;
        }

        /// <summary>
        /// Same as SetImRange for voltage; the voltage range pair becomes the one CollectSetting
        /// sends.
        /// </summary>
        protected void SetVmRange(double value)
        {
            this.rvVmRange.Buffer.Range = this.Traits.GetVmFixedRanging(value).BoundaryValue;
            bMeasVIFlag = false;
        }
    }
}
