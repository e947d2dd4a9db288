/*
 * Holds the settings common to a secondary sweep: the hold time, the number of steps and the sweep
 * position. It serves as the IStepSetting the channel settings step along. The interface accessors
 * take the sync lock around the same private helpers that the public members call directly. Read
 * and Write move the step count and hold time to and from a settings table. CollectSetting records
 * the step count that was issued, so TestStillness can tell whether the count has changed since
 * then.
 */
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.DataModels;

    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
    using Agilent.B1500.Transport;

    public class SmuSecondarySweepCommonSetting :
    InstrumentalSetting, ISmuSecondarySweepCommonSetting, IStepSetting
    {
        #region Public

        #region Classes
        public class StepCountTraits
        {
            /// <summary>
            /// With these bounds GetStepCounts offers 1, 2, 5, 11, 21, 51 and 101. For example,
            /// MinValue + MaxValue / 10 is 1 + 10 in integer division.
            /// </summary>
            public const int MinValue = 1;
            public const int MaxValue =  101;
            public const int DefaultValue = 5;
        }
        #endregion

        #region Methods

        IQualifiedDouble ISmuSecondarySweepCommonSetting.HoldTime
        {
            get { lock (this.sync) { return this.GetHoldTime(); } }
            set { lock (this.sync) { this.SetHoldTime(Typesafe.ThrowForNull(value)); } }
        }

        public IQualifiedDouble HoldTime
        {
            get { return GetHoldTime(); }
        }

        IQualifiedDouble[] ISmuSecondarySweepCommonSetting.HoldTimes
        { get { lock (this.sync) { return GetHoldTimes(); } } }

        IQualifiedDouble ISmuSecondarySweepCommonSetting.StepCount
        {
            get {
                lock (this.sync) { return new IntegralQualifiedDouble(this.GetStepCount()); }
            }
            // The cast truncates toward zero, so a value of 5.9 requests 5 steps before clipping.
            set { lock (this.sync) { this.SetStepCount((int) Typesafe.ThrowForNull(value).Value); } }
        }

        public int StepCount
        {
            get {
                return this.GetStepCount();
            }
            set { this.SetStepCount(value); }
        }

        IQualifiedDouble[] ISmuSecondarySweepCommonSetting.StepCounts
        { get { lock (this.sync) { return GetStepCounts(); } } }

        public int StepIndex
        {
            get { return this.stepIndex; }
        }

        public int StepCounter
        {
            get { return this.stepCounter; }
        }


        /// <summary>
        /// True only when the step count equals the one issued by the last CollectSetting. Since
        /// issuedCount starts at -1, this is false until the first collection.
        /// </summary>
        public bool TestStillness()
        {
            return this.issuedCount == this.stepCount;
        }

        public int ResetStep()
        {
            return ResetStepIndex();
        }

        /// <summary>
        /// Advances both the index and the counter and wraps them at stepCount. With 5 steps, index
        /// 4 goes back to 0.
        /// </summary>
        public int StepNext()
        {
            return SetNextStepIndex();
        }

        public void ResetStepCounter()
        {
            this.stepCounter = 0;
        }

        #endregion

        #endregion

        #region Internal
        #endregion

        #region Protected

        #region Fields
        #endregion

        #region Private

        #region Fields

        private IQualifiedDouble holdTime;
        private int stepCount;

        // These are instrument-controlling contexts.
        private int issuedCount;
        private int stepIndex;
        private int stepCounter;

        #endregion

        #endregion

        #region Constructors

        public SmuSecondarySweepCommonSetting(ISetupContext context) : base(context)
        {
            this.holdTime = CreateDefaultHoldTime();
            this.stepCount = StepCountTraits.DefaultValue;
            // These are instrument-controlling contexts.
            this.issuedCount = -1;
            this.stepIndex = 0;
            this.stepCounter = 0;
        }
        #endregion

        #region Methods

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SecondarySweepCommonEntry> xfer)
        {
            ISetReader table = null;
            // The table is located by the entry's name and filled in through the ref argument.
            xfer.IO.Get(xfer.Entry.ToString(), ref table);

            IElementReader<int> numOfSteps = null;
            table.Get(xfer.Entry.NumberOfSteps.ToString(), ref numOfSteps);
            // The step count entry is read without a null check. The value goes through
            // SetStepCount, so it is clipped and the sweep position is adjusted.
            SetStepCount(numOfSteps.Read(new IntParser()));

            IElementReader<IQualifiedDouble> holdTime = null;
            table.Get(xfer.Entry.HoldTime.ToString(), ref holdTime);
            // A table with no hold-time entry leaves the current hold time as it is.
            if (holdTime != null)
            {
                SetHoldTime(holdTime.Read(new QualifiedDoubleValueParser()));
            }
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SecondarySweepCommonEntry> xfer)
        {
            ISetWriter table = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref table);

            IElementWriter<IQualifiedDouble> holdTime = null;
            table.Get(xfer.Entry.HoldTime.ToString(), ref holdTime);
            // The hold time is written before the step count, the reverse of the order Read uses.
            holdTime.Write(new QualifiedDoubleValueTextizer(), GetHoldTime());

            IElementWriter<int> numOfSteps = null;
            table.Get(xfer.Entry.NumberOfSteps.ToString(), ref numOfSteps);

            numOfSteps.Write(new IntTextizer(), GetStepCount());
        }
        #endregion

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            this.issuedCount = this.stepCount;
        }

        private IQualifiedDouble GetHoldTime()
        {
            return this.holdTime;
        }

        private void SetHoldTime(IQualifiedDouble value)
        {
            // Limits the hold time to between 0 and 100000 and quantizes it to a 1e-6 resolution.
            this.holdTime = InstrumentalSetting.Qualify(InstrumentalSetting.
                Clip(value.Value,
                0.0,
                100000.0),
                1e-6);
        }

        private int GetStepCount()
        {
            return this.stepCount;
        }

        private void SetStepCount(int value)
        {
            this.stepCount = InstrumentalSetting.
                Clip(value, StepCountTraits.MinValue,  StepCountTraits.MaxValue);

            // A shrinking count can leave the index past the end. For example, an index of 4 with
            // a new count of 3 restarts at 0. The counter is reset in every case.
            if (this.stepIndex >= this.stepCount)
            {
                this.stepIndex = 0;
            }

            this.stepCounter = 0;
        }

        private int ResetStepIndex()
        {
            this.stepCounter = 0;
            return this.stepIndex = 0;
        }

        private int SetNextStepIndex()
        {
            this.stepCounter++;
            // The counter wraps on its own, so it stays in step with the index only as long as the
            // two started together.
            this.stepCounter %= this.stepCount;
            this.stepIndex++;
            return this.stepIndex = this.stepIndex % this.stepCount;
        }

        private static IQualifiedDouble[] GetHoldTimes()
        {
            // Seventeen typical hold-time choices, from 0 to 655.35.
            return new IQualifiedDouble[]
            {
                new FullScaleQualifiedDouble(0.0),
                new FullScaleQualifiedDouble(0.01),
                new FullScaleQualifiedDouble(0.02),
                new FullScaleQualifiedDouble(0.05),
                new FullScaleQualifiedDouble(0.1),
                new FullScaleQualifiedDouble(0.2),
                new FullScaleQualifiedDouble(0.5),
                new FullScaleQualifiedDouble(1),
                new FullScaleQualifiedDouble(2),
                new FullScaleQualifiedDouble(5),
                new FullScaleQualifiedDouble(10),
                new FullScaleQualifiedDouble(20),
                new FullScaleQualifiedDouble(50),
                new FullScaleQualifiedDouble(100),
                new FullScaleQualifiedDouble(200),
                new FullScaleQualifiedDouble(500),
                new FullScaleQualifiedDouble(655.35)
            };
        }

        private static IQualifiedDouble[] GetStepCounts()
        {
            return new IQualifiedDouble[]
            {
                new IntegralQualifiedDouble(StepCountTraits.MinValue),
                new IntegralQualifiedDouble(StepCountTraits.MinValue + 1),
                new IntegralQualifiedDouble(StepCountTraits.DefaultValue),
                new IntegralQualifiedDouble(StepCountTraits.MinValue + StepCountTraits.MaxValue / 10),
                new IntegralQualifiedDouble(StepCountTraits.MinValue + StepCountTraits.MaxValue / 5),
                new IntegralQualifiedDouble(StepCountTraits.MinValue + StepCountTraits.MaxValue / 2),
                new IntegralQualifiedDouble(StepCountTraits.MaxValue)
            };
        }

        private static IQualifiedDouble CreateDefaultHoldTime()
        {
            // The default hold time is 0, at the same 1e-6 resolution that SetHoldTime applies.
            return Qualify(
                0.0,
                1e-6);
        }

        #endregion
    }
}
