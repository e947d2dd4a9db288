/*
 * Defines a secondary current sweep for an SMU that steps through a staircase, with start, stop,
 * step and zero as non-pulsed current bias settings. Each constructor marks slot 1 of the shared
 * PulseTimingCheckParams as not pulsed for this SMU's frame and slot. This clears any pulsed flag
 * a pulsed sweep may have left there. Command collection sends only the step setting through
 * StepOn. Range, power-compliance and copy handling otherwise mirror the pulsed variant, using
 * staircase auto ranging and the typical power-compliance list from Traits.
 */
using System;
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    public class SmuSecondaryIStaircaseSweepChannelSetting : SmuSecondaryISweepChannelSetting
    {
        #region Public

        #region Fields

        #endregion

        #region Constructors

        public SmuSecondaryIStaircaseSweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping)
            : base(context, smu, stepping)
        {
            // Staircase settings have no PulseSet event, so no pulse-base handler is attached.
            this.start = new SmuIStepBiasChannelSetting(context, smu);
            this.stop = new SmuIStepBiasChannelSetting(context, smu);
            this.step = new SmuIStepBiasChannelSetting(context, smu);
            this.zero = new SmuIStepBiasChannelSetting(context, smu);
            this.powerCompliance = 0.0;

            // Only the pulse flag is written. The start, stop, compliance and base entries in slot
            // 1 are left as they were.
            PulseTimingCheckParams.Inst().SetIsPulse(1, smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);
        }

        /// <summary>
        /// Copies x's four current settings into new staircase settings, so a pulsed sweep can be
        /// turned back into a staircase. Adopt then transfers x's remaining state.
        /// </summary>
        public SmuSecondaryIStaircaseSweepChannelSetting(SmuSecondaryISweepChannelSetting x)
            : base(Typesafe.ThrowForNull(x))
        {
            this.start =
                new SmuIStepBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStart(x));
            this.stop =
                new SmuIStepBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStop(x));
            this.step =
                new SmuIStepBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIStep(x));
            this.zero =
                new SmuIStepBiasChannelSetting(SmuSecondaryISweepChannelSetting.GetIZero(x));
            this.powerCompliance = 0.0;

            PulseTimingCheckParams.Inst().SetIsPulse(1, ChannelSetting<Smu>.GetUnit(x).Channel.FrameIndex, ChannelSetting<Smu>.GetUnit(x).Channel.SlotNumber, false);


            SmuSecondarySweepChannelSetting.Adopt(this, x);
        }

        #endregion

        #endregion

        #region Protected

        #region Methods

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            // Only the step setting, positioned at the current point by StepOn, contributes
            // commands.
            this.StepOn(this.step).Collect(commands);
        }

        protected override void ConformToUnit(Smu unit)
        {
            // Every bias setting follows the unit before the power compliance is conformed again
            // for it.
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
            // The non-pulsed auto-ranging value, in contrast to the pulsed sweep's
            // CreateAutoRangingPulsedIsValue.
            return Traits.CreateAutoRangingIsValue(0.0);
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
            // Offers the unit's typical power-compliance values as choices.
            return Traits.GetTypicalPowerCompliances();
        }

        #endregion

        #region Properties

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

        #region Private

        #region Fields

        private SmuIStepBiasChannelSetting start;
        private SmuIStepBiasChannelSetting stop;
        private SmuIStepBiasChannelSetting step;
        private SmuIStepBiasChannelSetting zero;
        private double powerCompliance;

        #endregion

        #region Methods

        private void SetPowerComplianceInRange(double value)
        {
            this.powerCompliance =
                InstrumentalSetting.Clip(Math.Abs(value), 0.0, 0.0);
        }

        protected override double GetStartSetting()
        {
            return this.start.Source.Value;
        }

        protected override double GetStopSetting()
        {
            return this.stop.Source.Value;
        }
        #endregion
        /// <summary>
        /// True if either end point needs high voltage. Step and zero are ignored.
        /// </summary>
        public override bool IsHighVoltage
        {
            get { return this.start.IsHighVoltage || this.stop.IsHighVoltage;}
        }

        #endregion
    }
}
