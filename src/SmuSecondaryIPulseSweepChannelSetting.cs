/*
 * Defines a secondary current sweep for an SMU whose start, stop, step and zero outputs are each a
 * pulsed current bias setting. Both constructors build those four settings and then record this
 * channel's pulse parameters in the shared PulseTimingCheckParams instance under index 1. The step
 * setting holds the master pulse base. SetPulseBaseInRange writes it there first and then copies
 * it to the other three settings. Pulse changes on the start or stop setting raise PulseSet, which
 * leads back into the pulse-base adjustment. Command collection sends only the step setting,
 * through StepOn.
 */
using System;
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

    public class SmuSecondaryIPulseSweepChannelSetting : SmuSecondaryISweepChannelSetting,
        ISmuPulseOutputSetting, ISmuPulseBaseSetting
    {
        #region Public

        #region Fields
        #endregion

        #region Constructors
        /// <summary>
        /// Builds fresh pulsed settings on the given SMU. Start and stop are subscribed to the
        /// pulse-base adjustment. Step and zero are not, because only start and stop are pulse
        /// peaks that can change polarity.
        /// </summary>
        public SmuSecondaryIPulseSweepChannelSetting(ISetupContext context,
                Smu smu, IStepSetting stepping) :
            base(context, smu, stepping)
        {
            this.start = new SmuIPulseBiasChannelSetting(context, smu);
            this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.stop = new SmuIPulseBiasChannelSetting(context, smu);
            this.stop.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.step = new SmuIPulseBiasChannelSetting(context, smu);
            this.zero = new SmuIPulseBiasChannelSetting(context, smu);
            // InitPulseTimingCheckParams must come last here, because it reads the source,
            // compliance and pulse base of the settings created above.
            this.powerCompliance = 0.0;

            this.InitPulseTimingCheckParams( smu.Channel.FrameIndex, smu.Channel.SlotNumber );
        }

        /// <summary>
        /// Converts any current-sweep setting into a pulsed one. Each of x's four current settings
        /// seeds a new pulsed setting, and Adopt then carries over whatever else x holds.
        /// </summary>
        public SmuSecondaryIPulseSweepChannelSetting(SmuSecondaryISweepChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            this.start =
                new SmuIPulseBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStart(x));
            this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.stop =
                new SmuIPulseBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStop(x));
            this.stop.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
            this.step =
                new SmuIPulseBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStep(x));
            this.zero =
                new SmuIPulseBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIZero(x));
            this.powerCompliance = 0.0;

            // The frame and slot come from x's unit, since this instance's own unit is only
            // settled by the base constructor and Adopt.
            this.InitPulseTimingCheckParams( ChannelSetting<Smu>.GetUnit(x).Channel.FrameIndex, ChannelSetting<Smu>.GetUnit(x).Channel.SlotNumber);

            SmuSecondarySweepChannelSetting.Adopt(this, x);
        }
        #endregion

        #region Methods

        IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            get { return this.GetPulseBase(); }
            // A null value throws before any range handling takes place.
            set { this.SetPulseBase(Typesafe.ThrowForNull(value)); }
        }

        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        { get { return this.GetPulseBases(); } }

        #endregion

        #region Events

        /// <summary>
        /// One subscription is attached to both the start and stop settings, so a handler runs when
        /// either of them sets a pulse. Remove detaches in the reverse order.
        /// </summary>
        public event EventHandler PulseSet
        {
            add { this.start.PulseSet += value; this.stop.PulseSet += value; }
            remove { this.stop.PulseSet -= value; this.start.PulseSet -= value; }
        }

        #endregion

        #region Properties

        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            get
            {
                // Pulse timing is looked up for the peak chosen by AbsMax from the start and stop
                // source values, so the timing suits the larger end of the sweep.
                return this.Traits.GetPulseTimingForIPulsePeak(
                        InstrumentalSetting.AbsMax(this.start.Source.Value, this.stop.Source.Value)).Value;
            }
        }

        #endregion

        #endregion

        #region Protected

        #region Constructors

        #endregion

        #region Methods

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            // Only the step setting is collected. StepOn positions it at the current sweep point
            // before its commands are added.
            this.StepOn(this.step).Collect(commands);
        }

        protected override void ConformToUnit(Smu unit)
        {
            // Every one of the four settings is moved to the new unit. Then the stored power
            // compliance is passed through SetPowerComplianceInRange again for that unit.
            this.start.Assign(unit);
            this.stop.Assign(unit);
            this.step.Assign(unit);
            this.zero.Assign(unit);

            // Conform the setting of output-power-compliance
            // to primed SMU supports.
            this.SetPowerComplianceInRange(this.powerCompliance);
        }

        protected override IQualifiedDouble CreateAutoRangingStep()
        {
            // Auto ranging uses the pulsed variant here, unlike the staircase sweep.
            return Traits.CreateAutoRangingPulsedIsValue(0.0);
        }

        protected override IQualifiedDouble GetPowerCompliance()
        {
            return SetupIntrinsic.CreatePwrCmp(this.Unit, this.powerCompliance);
        }

        protected override void SetPowerCompliance(IQualifiedDouble value)
        {
            this.SetPowerComplianceInRange(value.Value);
        }

        protected override IQualifiedDouble[] GetPowerCompliances()
        {
            return null;
        }

        #endregion

        #region Properties

        protected override SmuTraits Traits
        {
            // Wraps the base traits in a new PulsedSmuTraits object on each read, so lookups such
            // as timing and typical pulse bases use the pulsed tables.
            get { return new PulsedSmuTraits(base.Traits); }
        }

        protected override SmuBiasChannelSetting Start
        {
            get { return this.start; }
        }

        protected override SmuIBiasChannelSetting IStart
        {
            get { return this.start; }
        }

        protected override SmuBiasChannelSetting Stop
        {
            get { return this.stop; }
        }

        protected override SmuIBiasChannelSetting IStop
        {
            get { return this.stop; }
        }

        protected override SmuBiasChannelSetting Step
        {
            get { return this.step; }
        }

        protected override SmuIBiasChannelSetting IStep
        {
            get { return this.step; }
        }

        protected override SmuBiasChannelSetting Zero
        {
            get { return this.zero; }
        }

        protected override SmuIBiasChannelSetting IZero
        {
            get { return this.zero; }
        }

        #endregion

        #endregion

        #region Internal
        #endregion

        #region Private

        #region Fields

        private SmuIPulseBiasChannelSetting start;
        private SmuIPulseBiasChannelSetting stop;
        private SmuIPulseBiasChannelSetting step;
        private SmuIPulseBiasChannelSetting zero;
        private double powerCompliance;

        #endregion

        #region Methods
        /// <summary>
        /// Writes into slot 1 of the shared check parameters. The channel is marked pulsed and
        /// current-sourced, with start, stop, compliance and base values taken from the settings.
        /// The compliance comes from the zero setting and the base from the step setting.
        /// </summary>
        void InitPulseTimingCheckParams(int iFrame, int iSlot)
        {
            PulseTimingCheckParams.Inst().SetIsPulse(1, iFrame, iSlot, true);
            PulseTimingCheckParams.Inst().SetIsCurrent(1, true);

            PulseTimingCheckParams.Inst().SetStartValue(1, this.start.Source.Value);
            PulseTimingCheckParams.Inst().SetStopValue(1, this.stop.Source.Value);
            PulseTimingCheckParams.Inst().SetPulseComplianceValue(1, this.zero.Compliance.Value);

            PulseTimingCheckParams.Inst().SetPulseBaseValue(1, this.StepPulseBase.PulseBase.Value);
        }

        #endregion

        #region Properties
        private ISmuPulseBaseSetting StartPulseBase
        {
            get { return this.start; }
        }

        private ISmuPulseBaseSetting StopPulseBase
        {
            get { return this.stop; }
        }

        private ISmuPulseBaseSetting StepPulseBase
        {
            get { return this.step; }
        }

        private ISmuPulseBaseSetting ZeroPulseBase
        {
            get { return this.zero; }
        }
        #endregion

        #endregion

        /// <summary>
        /// Records the value in the shared check parameters, then quantizes it to the step
        /// setting's pulse-base resolution. ConformStepSourceToSweepRange runs before the result is
        /// copied out, so stop, start and zero receive the base that was accepted for the step.
        /// </summary>
        private void SetPulseBaseInRange(double value)
        {
            PulseTimingCheckParams.Inst().SetPulseBaseValue(1, value);

            this.StepPulseBase.PulseBase = InstrumentalSetting.Qualify(value, this.StepPulseBase.PulseBase.Resolution);

            this.ConformStepSourceToSweepRange();

            // The step's pulse base is read back here rather than reusing value, so the other
            // three settings get the quantized value.
            this.StopPulseBase.PulseBase = this.StepPulseBase.PulseBase;
            this.StartPulseBase.PulseBase = this.StepPulseBase.PulseBase;
            this.ZeroPulseBase.PulseBase = this.StepPulseBase.PulseBase;
        }

        private void SetPowerComplianceInRange(double value)
        {
            this.powerCompliance =
                InstrumentalSetting.Clip(Math.Abs(value), 0.0, 0.0);
        }

        private void AdjustPulseBaseToPulsePeakPolarities()
        {
            if (this.PredicateZeroPulseBaseCondition())
            {
                this.SetPulseBaseInRange(0.0);
            }
        }

        /// <summary>
        /// Event-handler form of the adjustment. It ignores the sender and its arguments.
        /// </summary>
        private void AdjustPulseBaseToPulsePeakPolarities(object sender, EventArgs args)
        {
            this.AdjustPulseBaseToPulsePeakPolarities();
        }

        private bool PredicateZeroPulseBaseCondition()
        {
            return false;
        }

        protected IQualifiedDouble GetPulseBase()
        {
            return this.StepPulseBase.PulseBase;
        }

        protected void SetPulseBase(IQualifiedDouble value)
        {
            // The incoming value is discarded in favour of 0.0 whenever the zero-base condition
            // holds.
            this.SetPulseBaseInRange(this.PredicateZeroPulseBaseCondition() ? 0.0 : value.Value);
        }

        protected IQualifiedDouble[] GetPulseBases()
        {
            if (this.PredicateZeroPulseBaseCondition())
            {
                // When the zero-base condition holds, zero is the only choice offered.
                return new IQualifiedDouble[] { InstrumentalSetting.Qualify(0.0, 0.0) };
            }
            else
            {
                return Traits.GetTypicalIPulseBases();
            }
        }

        protected override double GetStartSetting()
        {
            return this.start.Source.Value;
        }

        protected override double GetStopSetting()
        {
            return this.stop.Source.Value;
        }

        public override bool IsHighVoltage
        {
            // The sweep counts as high voltage if either of its end points does. Step and zero are
            // not consulted.
            get { return this.start.IsHighVoltage || this.stop.IsHighVoltage; }
        }
    }
}
