/*
 * Keeps an SMU channel's pulse delay and pulse width as two buffered instrument commands, holding
 * them within the timing limits of a pulse output setting, the surrogate, which also owns the
 * pulse base. Each change to delay or width is clipped to its range, then the delay is capped
 * against the width and the longest period, then the timing conformer re-checks its constraints.
 * The surrogate's PulseSet event runs the same adjustment, and Suspend/ResumeAdjustment detach and
 * reattach that handler. Read and Write move base, width and delay to and from a saved settings
 * set, and CollectSetting passes both commands on for sending.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using System.Collections.Generic;
    using DataModels;
    using Instrumentation.Models.TelbeTo.Intrinsics;
    using Instrumentation.Models.TelbeTo.Primitives;
    using ServiceInterface;
    using Transport;

    public class SmuPulseChannelSetting
        : ChannelSetting<Smu>, ISmuPulseChannelSetting, ISmuPulseChannelTiming
    {
        /// <summary>
        /// Builds a setting whose surrogate and timing conformer are the null variants, so pulse
        /// base and timing limits come from those defaults.
        /// </summary>
        public SmuPulseChannelSetting(
            ISetupContext context
            , Smu smu
            )
            : this(
                context
                , smu
                , new NullSmuPulseOutputSetting()
                , new NullSmuPulseTimingConformity()
            )
        {
        }

        /// <summary>
        /// The surrogate must not be null and is subscribed to at once; a null timing conformer is
        /// replaced with the null variant, which is then asked to conform before the constructor
        /// returns.
        /// </summary>
        public SmuPulseChannelSetting(
            ISetupContext context
            , Smu smu
            , ISmuPulseOutputSetting surrogate
            , ISmuPulseTimingConformable timing
            )
            : base(context, smu)
        {
            this.mcpnt.delay = new Command<SourPulsDel>();
            this.mcpnt.width = new Command<SourPulsWidt>();

            this.mcpnt.delay.Buffer.Channel
                = this.mcpnt.width.Buffer.Channel
                = smu.Channel;
            // The starting delay and width come from the unit's own traits and are not clipped
            // here against the surrogate's timing limits; that first happens on a set, a unit
            // change or a PulseSet event.
            this.mcpnt.delay.Buffer.Delay = smu.Traits.PulseTiming.PulseDelay.DefaultValue;
            this.mcpnt.width.Buffer.Width = smu.Traits.PulseTiming.Duration.DefaultValue;

            this.surrogate = surrogate.ThrowForNull();
            // From here on, each PulseSet raised by the surrogate re-clips the width and re-caps
            // the delay through AdjustPulseTiming.
            this.surrogate.PulseSet += this.AdjustPulseTiming;

            (this.timing = timing ?? new NullSmuPulseTimingConformity())
                .ConformToConstraints();
        }

        #region implementation of ISmuPulseChannelSetting

        /// <summary>
        /// Reads and writes take the base class's sync lock, so a set runs its clip, cap and
        /// conform steps as one unit against other callers of these members.
        /// </summary>
        IQualifiedDouble ISmuPulseChannelSetting.PulseDelay
        {
            get
            {
                lock (this.sync)
                {
                    return this.GetPulseDelay();
                }
            }

            set
            {
                lock (this.sync)
                {
                    this.SetPulseDelay(value.ThrowForNull());
                }
            }
        }

        IQualifiedDouble[] ISmuPulseChannelSetting.PulseDelays
        {
            get
            {
                lock (this.sync)
                {
                    return this.GetPulseDelays();
                }
            }
        }

        IQualifiedDouble ISmuPulseChannelSetting.Duration
        {
            get
            {
                lock (this.sync)
                {
                    return this.GetDuration();
                }
            }

            set
            {
                lock (this.sync)
                {
                    this.SetDuration(value.ThrowForNull());
                }
            }
        }

        IQualifiedDouble[] ISmuPulseChannelSetting.Durations
        {
            get
            {
                lock (this.sync)
                {
                    return this.GetDurations();
                }
            }
        }

        /// <summary>
        /// Pulse base is held by the surrogate rather than by a command of this class, so it is
        /// only passed through under the lock.
        /// </summary>
        IQualifiedDouble ISmuPulseChannelSetting.PulseBase
        {
            get
            {
                lock (this.sync)
                {
                    return this.surrogate.PulseBase;
                }
            }

            set
            {
                lock (this.sync)
                {
                    this.surrogate.PulseBase = value;
                }
            }
        }

        IQualifiedDouble[] ISmuPulseChannelSetting.PulseBases
        {
            get
            {
                lock (this.sync)
                {
                    return this.surrogate.PulseBases;
                }
            }
        }

        #endregion

        #region implementation of ISmuPulseChannelTiming

        IQualifiedDouble ISmuPulseChannelTiming.PeakStart
        {
            // The stored delay is qualified with the current timing traits on each read.
            get { return this.TimingTraits.QualifyPulseDelay(this.GetPulseDelay().Value); }
        }

        IQualifiedDouble ISmuPulseChannelTiming.PeakEnd
        {
            // The pulse end is delay plus width, qualified as a delay; for example a delay of 1e-3
            // and a width of 5e-4 give 1.5e-3.
            get { return this.TimingTraits.QualifyPulseDelay(this.GetPulseDelay().Value + this.GetDuration().Value); }
        }

        IQualifiedDouble ISmuPulseChannelTiming.MinPeriod
        {
            get { return this.TimingTraits.GetMinPeriod(this.GetPulseDelay().Value, this.GetDuration().Value); }
        }

        #endregion

        /// <summary>
        /// While detached, changes to the surrogate leave delay and width as they are, even if they
        /// fall outside the new limits.
        /// </summary>
        public void SuspendAdjustment()
        {
            this.surrogate.PulseSet -= this.AdjustPulseTiming;
        }

        /// <summary>
        /// Each call adds one more handler, so calls should pair with SuspendAdjustment or the
        /// adjustment runs more than once per event.
        /// </summary>
        public void ResumeAdjustment()
        {
            this.surrogate.PulseSet += this.AdjustPulseTiming;
        }

        public void Read(
            XferArgs<ISetReader
                , IvTracerSettingXferEntry.PulseChannelEntry
                > xfer
        )
        {
            ISetReader set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);

            // A missing entry leaves base, width and delay unchanged.
            if (set is null)
            {
                return;
            }

            IElementReader<IQualifiedDouble> element = null;
            set.Get(xfer.Entry.PulseBase.ToString(), ref element);
            this.surrogate.PulseBase = element.Read(new QualifiedDoubleValueParser());

            element = null;
            set.Get(xfer.Entry.PulseWidth.ToString(), ref element);
            // Loaded values go through the normal setters, so out-of-range saved values are
            // clipped rather than kept. The width goes first, so the delay is capped against the
            // loaded width, not the one held before.
            this.SetDuration(element.Read(new QualifiedDoubleValueParser()));

            element = null;
            set.Get(xfer.Entry.PulseDelay.ToString(), ref element);
            this.SetPulseDelay(element.Read(new QualifiedDoubleValueParser()));
        }

        /// <summary>
        /// Writes base, then delay, then width; the order on disk does not matter to Read, which
        /// looks each element up by name.
        /// </summary>
        public void Write(
            XferArgs<ISetWriter
                , IvTracerSettingXferEntry.PulseChannelEntry
                > xfer
        )
        {
            ISetWriter set = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref set);

            IElementWriter<IQualifiedDouble> element = null;
            set.Get(xfer.Entry.PulseBase.ToString(), ref element);
            element.Write(
                new QualifiedDoubleValueTextizer()
                , this.surrogate.PulseBase
            );

            element = null;
            set.Get(xfer.Entry.PulseDelay.ToString(), ref element);
            element.Write(
                new QualifiedDoubleValueTextizer()
                , this.GetPulseDelay()
            );

            element = null;
            set.Get(xfer.Entry.PulseWidth.ToString(), ref element);
            element.Write(
                new QualifiedDoubleValueTextizer()
                , this.GetDuration()
            );
        }

        #region overrides ChannelSetting<Smu>

        /// <summary>
        /// Timing limits follow whichever output setting the surrogate holds, so they can change
        /// whenever the surrogate raises PulseSet.
        /// </summary>
        protected SmuPulseTimingTraits TimingTraits => this.surrogate.Timing;

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            // Delay is queued before width for sending.
            commands.Add(this.mcpnt.delay);
            commands.Add(this.mcpnt.width);
        }

        /// <summary>
        /// Moves both commands to the new unit's channel and re-fits the stored values to the
        /// current limits without calling the timing conformer.
        /// </summary>
        protected override void ConformToUnit(Smu unit)
        {
            this.mcpnt.delay.Buffer.Channel = this.mcpnt.width.Buffer.Channel
                                                  = unit.Channel;
            
            this.SetPulseDelayInRange(this.PulseDelaySetting);
            this.SetDurationInRange(this.DurationSetting);
            // The cap runs last so it uses the width after its own clip.
            this.ConformPulseDelayToDuration();
        }

        #endregion

        #region primitives

        private double PulseDelaySetting
        {
            get { return this.mcpnt.delay.Buffer.Delay; }
            set { this.mcpnt.delay.Buffer.Delay = value; }
        }

        private double DurationSetting
        {
            get { return this.mcpnt.width.Buffer.Width; }
            set { this.mcpnt.width.Buffer.Width = value; }
        }

        private IQualifiedDouble GetPulseDelay()
        {
            return this.TimingTraits.QualifyPulseDelay(this.PulseDelaySetting);
        }

        private void SetPulseDelay(IQualifiedDouble value)
        {
            this.SetPulseDelayInRange(value.Value);
            this.ConformPulseDelayToDuration();
            this.timing.ConformToConstraints();
        }

        private IQualifiedDouble[] GetPulseDelays()
        {
            return this.TimingTraits.PulseDelay.TypicalValues.ToArray();
        }

        private void SetPulseDelayInRange(double value)
        {
            var pulseDelay = this.TimingTraits.PulseDelay;
            this.PulseDelaySetting = InstrumentalSetting.Clip(
                value
                , pulseDelay.MinValue, pulseDelay.MaxValue
            );
        }

        /// <summary>
        /// Asks the traits for the longest delay allowed with the current width and the longest
        /// period, and lowers the delay only if it exceeds that.
        /// </summary>
        private void ConformPulseDelayToDuration()
        {
            var maxPulseDelay = this.TimingTraits.GetMaxPulseDelay(
                this.DurationSetting
                , this.TimingTraits.Period.MaxValue
            ).Value;
            
            if (this.PulseDelaySetting > maxPulseDelay)
            {
                // A negative limit, meaning the width alone leaves no room for a delay, sets the
                // delay to 0. For example, with a limit of 3e-3 a delay of 5e-3 becomes 3e-3, and
                // with a limit of -2e-6 it becomes 0.
                this.PulseDelaySetting = maxPulseDelay < 0 ? 0 : maxPulseDelay;
            }
        }

        private IQualifiedDouble GetDuration()
        {
            return this.TimingTraits.QualifyDuration(this.DurationSetting);
        }

        /// <summary>
        /// Same three steps as SetPulseDelay: clip the width, then cap the delay against the new
        /// width, then let the conformer react.
        /// </summary>
        private void SetDuration(IQualifiedDouble value)
        {
            this.SetDurationInRange(value.Value);
            this.ConformPulseDelayToDuration();
            this.timing.ConformToConstraints();
        }

        private IQualifiedDouble[] GetDurations()
        {
            return this.TimingTraits.Duration.TypicalValues.ToArray();
        }

        private void SetDurationInRange(double value)
        {
            var duration = this.TimingTraits.Duration;
            this.DurationSetting = InstrumentalSetting.Clip(
                value
                , duration.MinValue, duration.MaxValue
            );
        }

        /// <summary>
        /// Handler for the surrogate's PulseSet: the stored width is re-clipped to the new duration
        /// range before the delay is capped, since the cap depends on the width.
        /// </summary>
        private void AdjustPulseTiming(object sender, System.EventArgs args)
        {
            this.SetDurationInRange(this.DurationSetting);
            this.ConformPulseDelayToDuration();
            this.timing.ConformToConstraints();
        }
        #endregion

        /// <summary>
        /// Holds the two pulse commands whose buffers carry the channel and the live delay and
        /// width values read by the primitives above.
        /// </summary>
        private struct McpntParam
        {
            public Command<SourPulsDel> delay;
            public Command<SourPulsWidt> width;
        }
        private McpntParam mcpnt;
        private ISmuPulseOutputSetting surrogate;
        private ISmuPulseTimingConformable timing;
    }
}
