/*
 * Gives current-sourced secondary sweeps a shared base. Subclasses supply the start, stop, step
 * and zero current settings and the start and stop source values. PredicateIRange uses those two
 * values to compute the current bounds for the sweep. The voltage range is left untouched. The
 * static GetI accessors let a subclass's conversion constructor read the settings of another sweep
 * of a different subclass.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Math = System.Math;

    using Agilent.B1500.DataModels;

    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    public abstract class SmuSecondaryISweepChannelSetting : SmuSecondarySweepChannelSetting
    {
        #region Public

        #region Methods

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // No operation.
        }

        /// <summary>
        /// Works from the two end points. Suppose start is -1 and stop is 2. Their product is
        /// negative, so the else branch runs with inLimit -1 and outLimit 2. Both bounds then use
        /// the nominal range found for 2, signed -limit and +limit. If both end points are zero,
        /// Math.Sign gives 0, so the bound is 0.
        /// </summary>
        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            var startSetting = GetStartSetting();
            var stopSetting = GetStopSetting();
            double outLimit;
            // A product of zero or more means both end points share a sign or one is zero. In that
            // case the range runs from 0 to the signed nominal value of the larger end.
            if (startSetting * stopSetting >= 0)
            {
                outLimit = InstrumentalSetting.AbsMax(startSetting, stopSetting);
                InstrumentalSetting.Map(0.0,
                    (Math.Sign(outLimit) * SmuIsRangeNominalValueFinder.Find(Traits, outLimit)),
                    ref minimum, ref maximum);
            }
            else
            {
                double inLimit;
                inLimit = InstrumentalSetting.AbsMin(startSetting, stopSetting);
                outLimit = InstrumentalSetting.AbsMax(startSetting, stopSetting);
                // A single nominal range, found for the larger end, is used for both bounds, so
                // the two ends are mirrored.
                var limit = SmuIsRangeNominalValueFinder.Find(Traits, outLimit);
                InstrumentalSetting.Map(Math.Sign(inLimit) * limit, Math.Sign(outLimit) * limit,
                    ref minimum, ref maximum);
            }
        }

        #endregion

        #region Properties
        #endregion

        #endregion

        #region Protected

        #region Fields
        #endregion

        #region Constructors

        protected SmuSecondaryISweepChannelSetting(ISetupContext context, Smu smu, IStepSetting stepping)
            : base(context, smu, stepping)
        {
        }

        protected SmuSecondaryISweepChannelSetting(SmuSecondaryISweepChannelSetting x) : base(x)
        {
        }

        #endregion

        #region Methods

        protected abstract double GetStartSetting();
        protected abstract double GetStopSetting();
        #endregion

        #region Properties
        protected abstract SmuIBiasChannelSetting IStart { get; }
        protected abstract SmuIBiasChannelSetting IStop { get; }
        protected abstract SmuIBiasChannelSetting IStep { get; }
        protected abstract SmuIBiasChannelSetting IZero { get; }
        #endregion

        #endregion

        #region Internal

        #region Methods

        /// <summary>
        /// C# only lets a subclass reach a protected member through a reference of its own type.
        /// These static helpers on the base let a subclass constructor read the protected settings
        /// of any SmuSecondaryISweepChannelSetting x.
        /// </summary>
        protected static SmuIBiasChannelSetting GetIStart(SmuSecondaryISweepChannelSetting x)
        {
            return x.IStart;
        }

        protected static SmuIBiasChannelSetting GetIStop(SmuSecondaryISweepChannelSetting x)
        {
            return x.IStop;
        }

        protected static SmuIBiasChannelSetting GetIStep(SmuSecondaryISweepChannelSetting x)
        {
            return x.IStep;
        }

        protected static SmuIBiasChannelSetting GetIZero(SmuSecondaryISweepChannelSetting x)
        {
            return x.IZero;
        }

        protected static double GetPowerCompliance(SmuSecondaryISweepChannelSetting x)
        {
            // Returns only the numeric part of x's power compliance.
            return x.GetPowerCompliance().Value;
        }

        #endregion

        #region Properties
        #endregion

        #endregion
    }
}
