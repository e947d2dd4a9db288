/*
 * Runs a trace as a state machine over repeated Trace calls: the tracing delegate moves from
 * StartTracing, which sets up every assigned channel and fires the first trigger, to
 * ContinueTracing, which reads each trigger's samples, files them by step index and re-triggers
 * with only the changed settings, and then to FinishTracing, which sets everything down and
 * returns an empty trace. Two locks split the work: transition guards the switches of the tracing,
 * retrieving and retrieval state, while sync guards the settings and the control-unit context
 * lock, which is released briefly between triggers. If the control unit fails the online check at
 * construction, RetrieveRandom replaces real reads with paced synthetic samples. Optional direct
 * sampling feeds an arithmetic stage after each read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Agilent.B1500.DataModels;
using Agilent.B1500.Library;
using Agilent.B1500.Transport;

using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    public class IvTracer : Tracer, IIvTracer<double, double>
    {
        /// <summary>
        /// Static, so every tracer shares the same section names for reading and writing settings.
        /// </summary>
        private static readonly IvTracerSettingXferEntry xferEntry = new IvTracerSettingXferEntry();


        private readonly IRangePredicate<Sample<IDescriptor, IDescriptor>, double, double> scopeRanging;

        /// <summary>
        /// Not readonly because ReadSetting passes it by ref to the scope transfer, which may
        /// replace the instance.
        /// </summary>
        private ScopeSetting<double, double> scope;

        private readonly StopCondition<double, double> stopCondition;

        private readonly TraceRecorder recorder;

        private readonly TraceTracker tracker;

        private readonly TraceExposure exposure;

        private readonly ArithmeticOperationSetting arithmetics;

        private readonly FrameCommonSetting frame;

        private readonly SmuCommonSetting common;

        private readonly SmuPrimarySweepSetting primarySweep;

        private readonly SmuSecondarySweepSetting secondarySweep;

        private readonly SmuBiasSetting bias;

        private readonly SmuChannelConfiguration channelConfiguration;

        /// <summary>
        /// Lock for swapping the tracing delegate and the current retrieval setting; it is separate
        /// from sync, which guards the settings and the context lock.
        /// </summary>
        private readonly object transition;

        /// <summary>
        /// Current state of the trace cycle: StartTracing, ContinueTracing or FinishTracing, each
        /// of which sets its successor.
        /// </summary>
        private Tracing tracing;

        /// <summary>
        /// Either the real instrument read or RetrieveRandom, chosen once in the constructor.
        /// </summary>
        private Retrieving retrieving;

        /// <summary>
        /// Setting of the trigger whose samples the next retrieval reads; ContinueTracing replaces
        /// it only after it has filed those samples.
        /// </summary>
        private RetrievalSetting retrieval;

        /// <summary>
        /// Key of the last successful retrieval, handed to the tracker when a later retrieval
        /// fails.
        /// </summary>
        private TraceTrackKey lastKey;

        /// <summary>
        /// One interlaced sample list per step index, sorted by that index; cleared at the start of
        /// each trace.
        /// </summary>
        private readonly SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces;

        /// <summary>
        /// Yields the channels to read direct samples from; it returns an empty list while direct
        /// sampling is disabled.
        /// </summary>
        private SmuDirectSamplingEnumeration sampling;

        private byte[] samplingTraits;

        /// <summary>
        /// Holds the real context lock while tracing and a no-op placeholder otherwise, so
        /// unlocking can dispose it unconditionally.
        /// </summary>
        private IDisposable cuioContextLock;

        /// <summary>
        /// The timer and interval pace RetrieveRandom so that synthetic samples arrive about as
        /// fast as real ones would.
        /// </summary>
        private Stopwatch timer;

        private TimeSpan interval;

        private readonly Random random;

        /// <summary>
        /// Built by SetUpAndTrigger and reused by each later re-trigger in UpdateAndTrigger.
        /// </summary>
        private ChannelCollection biasCh;

        private ChannelCollection moniCh;

        private IvTracerInternalTrigger trig;

        /// <summary>
        /// Set when collecting updates finds changes to the common setting; UpdateAndTrigger then
        /// writes them once per channel and clears it.
        /// </summary>
        private bool commonUpdateFlag;

        /// <summary>
        /// Builds all settings against the shared context and wires the pulse timing,
        /// channel-configuration surrogate and sweeps together; the tracer starts idle, with
        /// StartTracing as the next step.
        /// </summary>
        public IvTracer(ISetupContext context) : base(context)
        {
            this.scopeRanging = new RangePredicate<Sample<IDescriptor, IDescriptor>, double, double>(this.PredicateScopeRange);
            this.scope = new ScopeSetting<double, double>(context, this.scopeRanging);

            this.stopCondition = new StopCondition<double, double>(context);

            this.recorder = new TraceRecorder();
            this.tracker = new TraceTracker();
            this.exposure = new TraceExposure();

            this.arithmetics = new ArithmeticOperationSetting(context);
            this.frame = new FrameCommonSetting(context);
            this.common = new SmuCommonSetting(context);
            // Lets the pulse setting ask the tracer for the timing of every channel through
            // PredicatePulseChannelTiming.
            this.common.Pulse.Associate(this.PredicatePulseChannelTiming);

            this.primarySweep = new SmuPrimarySweepSetting(context, this.common.Pulse);
            this.secondarySweep = new SmuSecondarySweepSetting(context, this.common.Pulse, this.primarySweep, this.common);
            this.bias = new SmuBiasSetting(context, this.common.Pulse);

            // The surrogate gives the channel configuration access to the scope, sweeps, bias and
            // arithmetic settings.
            this.channelConfiguration = new SmuChannelConfiguration(context, new SmuChannelConfigurationSurrogate(this.scope, this.common, this.primarySweep, this.secondarySweep, this.bias, this.arithmetics));

            this.transition = new object();

            // The first Trace call will set up and trigger.
            this.tracing = new Tracing(this.StartTracing);
            this.retrieving = new Retrieving(this.Retrieve);

            // A placeholder retrieval setting until StartTracing builds the real one.
            this.retrieval = new RetrievalSetting(0);

            this.lastKey = new TraceTrackKey();

            this.traces = new SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>>();

            this.sampling = this.EnumerateNoDirectSampling;
            this.samplingTraits = new byte[0];

            // Starts with the no-op lock, so an unlock before any lock disposes nothing.
            this.cuioContextLock = new NullCuioContextLock();

            this.timer = new Stopwatch();
            this.interval = TimeSpan.Zero;
            this.random = new Random();

            this.biasCh = new ChannelCollection();
            this.moniCh = new ChannelCollection();

            this.trig = new IvTracerInternalTrigger(context);

            this.commonUpdateFlag = false;

            try
            {
                this.context.Cuio.AssertOnline();
            }
            catch (Instrumentation.Models.Spa.Primitives.ServiceInterface.OfflineOperationException)
            {
                // When the control unit is offline, every retrieval produces synthetic samples
                // instead of reading the instrument.
                this.retrieving = this.RetrieveRandom;
            }
        }

        /// <summary>
        /// Same as the single-argument constructor, then hands the options to SmuCommonSetting.
        /// </summary>
        public IvTracer(ISetupContext context, ITracerTestOptions options) : this(context)
        {
            // Assigned through the type, not through this tracer's common setting instance.
            SmuCommonSetting.Options = options;
        }

        /// <summary>
        /// Interface access goes through sync, so a caller does not read the configuration
        /// mid-update; the public property below does not take the lock.
        /// </summary>
        ISmuChannelConfiguration IIvTracer<double, double>.ChannelConfiguration
        {
            get
            {
                lock (this.sync)
                {
                    return this.channelConfiguration;
                }
            }
        }

        public SmuChannelConfiguration ChannelConfiguration { get { return this.channelConfiguration; } }

        ISmuPrimarySweepSetting IIvTracer<double, double>.PrimarySweep { get { lock (this.sync) { return this.primarySweep; } } }

        ISmuSecondarySweepSetting IIvTracer<double, double>.SecondarySweep { get { lock (this.sync) { return this.secondarySweep; } } }

        ISmuBiasSetting IIvTracer<double, double>.Bias { get { lock (this.sync) { return this.bias; } } }

        ISmuCommonSetting IIvTracer<double, double>.Common { get { lock (this.sync) { return this.common; } } }

        void IIvTracer<double, double>.EnableDirectSampling()
        {
            lock (this.sync)
            {
                // The pulse measurement's sampling, the only one that samples, is switched whichever measurement is
                // in use: charging the step one (a null object) lost the switch when the primary became pulsed later.
                ((ISmuMeasurementCommonSetting)this.common.Pulse).DirectSampling
                       .PresetArming(new SmuDirectSamplingTriggerOperator(this.primarySweep, this.secondarySweep))
                       .Charge(this.sampling = this.EnumerateDirectSampling).Resume().Sync();
            }
        }

        /// <summary>
        /// Suspends the pulse measurement's direct sampling and switches the enumerator back to the
        /// empty list, so RetrieveDirectSamples reads no channels; arithmetics still run if any are
        /// enabled.
        /// </summary>
        void IIvTracer<double, double>.DisableDirectSampling()
        {
            lock (this.sync)
            {
                ((ISmuMeasurementCommonSetting)this.common.Pulse).DirectSampling.Suspend()
                       .Charge(this.sampling = this.EnumerateNoDirectSampling);
            }
        }

        /// <summary>
        /// Returns the stored array itself; no copy is made here, so the caller and the tracer
        /// share it.
        /// </summary>
        byte[] IIvTracer<double, double>.RecallDirectSamplingTraits()
        {
            byte[] result;
            lock (this.sync)
            {
                result = this.samplingTraits;
            }
            return result;
        }

        /// <summary>
        /// Keeps the caller's array as given; WriteSetting later writes it out and ReadSetting may
        /// replace it.
        /// </summary>
        void IIvTracer<double, double>.StoreDirectSamplingTraits(byte[] image)
        {
            lock (this.sync)
            {
                this.samplingTraits = image;
            }
        }

        IList<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<double, double>>> IIvTracer<double, double>.QueryArithmeticSamplers()
        {
            lock (this.sync)
            {
                return this.arithmetics.GetSamplers();
            }
        }


        protected override IArithmeticOperationSetting Arithmetics
        {
            get
            {
                return this.arithmetics;
            }
        }

        protected override IScopeSetting<double, double> ScopeSetting
        {
            get
            {
                return this.scope;
            }
        }

        protected override IStopCondition<double, double> StopCondition
        {
            get
            {
                return this.stopCondition;
            }
        }

        protected override TraceRecorder Recorder
        {
            get
            {
                return this.recorder;
            }
        }

        protected override TraceTracker Tracker
        {
            get
            {
                return this.tracker;
            }
        }

        protected override TraceExposure Exposure
        {
            get
            {
                return this.exposure;
            }
        }

        /// <summary>
        /// Read under transition because ContinueTracing replaces the retrieval setting while
        /// holding that lock's protected state.
        /// </summary>
        protected override IRetrievalSetting RetrievalSetting
        {
            get
            {
                lock (this.transition)
                {
                    return this.retrieval;
                }
            }
        }

        /// <summary>
        /// Advances the trace cycle by one step under transition; a retrieval or trigger failure
        /// ends the cycle through FinishTracing, which returns an empty trace.
        /// </summary>
        protected override ITrace<double, double> Trace()
        {
            lock (this.transition)
            {
                try
                {
                    try
                    {
                        return this.tracing();  // transition protected
                    }
                    catch (TraceRetrievalException)
                    {
                        return this.FinishTracing();
                    }
                    catch (TraceTriggerException)
                    {
                        return this.FinishTracing();
                    }
                }
                catch
                {
                    // Any other failure, including one thrown by FinishTracing, releases the
                    // context and resets the cycle, so the next call starts a fresh trace before
                    // the exception continues.
                    this.UnlockCuioContext();
                    this.tracing = this.StartTracing;
                    throw;
                }
            }
        }


        /// <summary>
        /// Returns a one-element mask holding the default error code value.
        /// </summary>
        protected override Instrumentation.Models.TelbeTo.Intrinsics.ErrorCode[] GetErrorMask()
        {
            return new[] { default(Instrumentation.Models.TelbeTo.Intrinsics.ErrorCode) };
        }

        /// <summary>
        /// Loads every setting section by name from the reader, then reapplies the channel options
        /// to the configuration that was just read.
        /// </summary>
        protected override void ReadSetting(ISetReader reader)
        {
            // The reader is passed by ref, so this call can replace it; all later reads go through
            // the reader it leaves.
            reader.Get(xferEntry.ToString(), ref reader);

            this.arithmetics.Read(reader.Argue(xferEntry.Arithmetics));

            this.channelConfiguration.Read(reader.Argue(xferEntry.Channel));
            // Aligns the output order right after the channel section is read, before the sweep
            // and bias settings are read.
            this.channelConfiguration.AlignOutputOrder();

            this.primarySweep.Read(reader.Argue(xferEntry.Primary));
            this.secondarySweep.Read(reader.Argue(xferEntry.Secondary));
            this.bias.Read(reader.Argue(xferEntry.Bias));

            this.common.Read(reader.Argue(xferEntry.Common));
            this.common.Read(reader.Argue(xferEntry.StepCommon));
            this.common.Read(reader.Argue(xferEntry.PulseCommon));

            // The scope is passed by ref because the transfer may supply a new instance.
            this.ScopeSettingXferring.Read(reader.Argue(xferEntry.Scope), ref this.scope);
            
            // Runs after all sections are read, so the option application sees the complete
            // configuration.
            new SmuChannelConfigurator(this.context, this.channelConfiguration).ApplyOption();

            this.DirectSamplingXferring.Read(reader.Argue(xferEntry.Sampling), ref this.samplingTraits);
        }

        /// <summary>
        /// Mirrors ReadSetting, but aligns the output order before writing the channel section, so
        /// the stored order is the aligned one.
        /// </summary>
        protected override void WriteSetting(ISetWriter writer)
        {
            writer.Get(xferEntry.ToString(), ref writer);

            this.arithmetics.Write(writer.Argue(xferEntry.Arithmetics));

            this.channelConfiguration.AlignOutputOrder();
            this.channelConfiguration.Write(writer.Argue(xferEntry.Channel));

            this.common.Write(writer.Argue(xferEntry.Common));
            this.common.Write(writer.Argue(xferEntry.StepCommon));
            this.common.Write(writer.Argue(xferEntry.PulseCommon));

            this.primarySweep.Write(writer.Argue(xferEntry.Primary));
            this.secondarySweep.Write(writer.Argue(xferEntry.Secondary));
            this.bias.Write(writer.Argue(xferEntry.Bias));

            this.ScopeSettingXferring.Write(writer.Argue(xferEntry.Scope), this.scope);

            this.DirectSamplingXferring.Write(writer.Argue(xferEntry.Sampling), this.samplingTraits);
        }


        /// <summary>
        /// Merges a tracking's recorder, tracker and exposure into this tracer's own instances.
        /// </summary>
        protected override void SwitchTracking(TraceTracking tracking)
        {
            this.recorder.Merge(tracking.Recorder);
            this.tracker.Merge(tracking.Tracker);
            this.exposure.Merge(tracking.Exposure);
        }

        /// <summary>
        /// Hands the track to the tracker and makes it the recorder's last track.
        /// </summary>
        protected override void TrackOn(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track)
        {
            this.tracker.Track(track);
            this.recorder.SetLastTrack(track);
        }


        /// <summary>
        /// Takes the control-unit context lock under sync and keeps the handle for
        /// UnlockCuioContext.
        /// </summary>
        private void LockCuioContext()
        {
            lock (this.sync)
            {
                this.cuioContextLock = this.cuio.LockContext();
            }
        }

        private void UnlockCuioContext()
        {
            lock (this.sync)
            {
                this.cuioContextLock.Dispose();

                // Puts the no-op lock back, so a second unlock disposes nothing.
                this.cuioContextLock = new NullCuioContextLock();
            }
        }

        /// <summary>
        /// Returns the scope range after letting the settings adjust it; range and unit are written
        /// back only when at least one setting reports a change.
        /// </summary>
        private Range<double, double> PredicateScoping()
        {
            Range<double, double> range = this.scope.Range;
            Sample<PhysicalUnit, PhysicalUnit> unit = this.scope.Unit;

            if (this.PredicateScopeRange(this.scope.Datum, ref range, ref unit))
            {
                this.scope.Range = range;
                this.scope.Unit = unit;
            }

            return this.scope.Range;
        }

        /// <summary>
        /// Gives each setting a chance to adjust the range and unit for the X and Y data names of
        /// the key.
        /// </summary>
        private bool PredicateScopeRange(Sample<IDescriptor, IDescriptor> key, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
        {
            Sample<string, string> name = new Sample<string, string>(key.X.Name, key.Y.Name);

            // Non-short-circuit OR: every setting's Predicate runs even after one returns true,
            // each seeing the changes of the ones before it, and the result is true if any
            // returned true.
            return false
                 | this.primarySweep.Predicate(name, ref range, ref unit)
                 | this.secondarySweep.Predicate(name, ref range, ref unit)
                 | this.bias.Predicate(name, ref range, ref unit)
                 | this.arithmetics.Predicate(name, ref range, ref unit);
        }

        /// <summary>
        /// Locks the context, clears the previous trace's data and performs the full setup and
        /// first trigger, then moves the cycle to ContinueTracing and runs it at once, so the first
        /// Trace call already returns samples.
        /// </summary>
        private ITrace<double, double> StartTracing()
        {
            this.LockCuioContext();

            lock (this.sync)
            {
                // Once EnterTracing has run, a failure in the rest of the setup reaches
                // FinishTracing or the catch in Trace, both of which release the context.
                this.EnterTracing();

                this.lastKey = new TraceTrackKey();
                this.traces.Clear();

                // SetUpAndTrigger throws TraceTriggerException when no channels are configured;
                // Trace turns that into FinishTracing.
                this.retrieval = this.SetUpAndTrigger();
            }

            lock (this.transition)
            {
                this.tracing = this.ContinueTracing;
            }

            return this.tracing();  // transition protected
        }

        /// <summary>
        /// Sets down the hardware, leaves tracing and releases the context; the nested finally
        /// blocks run ExitTracing and the unlock even when SetDown throws. It then re-arms
        /// StartTracing, notifies completion and returns the empty trace.
        /// </summary>
        private ITrace<double, double> FinishTracing()
        {
            ITrace<double, double> result;

            lock (this.sync)
            {
                try
                {
                    this.SetDown();
                }
                finally
                {
                    try
                    {
                        this.ExitTracing();
                    }
                    finally
                    {
                        this.UnlockCuioContext();
                    }
                }
            }

            // The reset to StartTracing and the notification sit in a finally block, so the next
            // Trace call starts over whatever happens here.
            try
            {
                result = CompactTrace<double, double>.Empty;
            }
            finally
            {
                lock (this.transition)
                {
                    tracing = this.StartTracing;
                }

                this.NotifyCompletion();
            }

            return result;
        }

        /// <summary>
        /// Reads the samples of the trigger described by the current retrieval setting, decides
        /// whether to re-trigger or finish, files the samples under that setting's step index and
        /// returns them as a trace.
        /// </summary>
        private ITrace<double, double> ContinueTracing()
        {
            IExtendedSampleFinder<IQualifiedDouble> finder = this.PredicateAbnormality();

            Range<double, double> scoping;
            List<ExtendedSample<IQualifiedDouble>> samples;
            TraceTrackKey key = new TraceTrackKey();

            // A failed or aborted read hands the previous key's traces to the tracker and throws;
            // Trace converts the exception into FinishTracing.
            if (!this.retrieving(finder, out scoping, out samples, key))
            {
                this.TrackLast(this.lastKey);

                throw new TraceRetrievalException();
            }

            this.lastKey = key;

            // Releasing and retaking the context, with a zero-length sleep that yields the thread,
            // gives other threads waiting for the control unit a chance between triggers.
            this.UnlockCuioContext();

            Thread.Sleep(TimeSpan.Zero);

            this.LockCuioContext();

            RetrievalSetting retrieval = new RetrievalSetting(0);

            // On abort, or when the finder found an abnormal sample, no re-trigger happens; the
            // next Trace call finishes the cycle.
            if (this.Aborting || finder.Found)
            {
                lock (this.transition)
                {
                    this.tracing = this.FinishTracing;
                }
            }
            else
            {
                // The next trigger fires here, before the just-read samples are filed, so
                // measurement overlaps with the processing below.
                lock (this.sync)
                {
                    retrieval = this.UpdateAndTrigger();
                    this.scope.Assign(scoping);
                }

                // A setting with no samples means the sweep has ended, so the next call finishes.
                if (retrieval.SampleCount == 0)
                {
                    lock (this.transition)
                    {
                        this.tracing = this.FinishTracing;
                    }
                }
            }

            // Filing uses this.retrieval, the setting of the trigger just read, and not the new
            // local retrieval, which describes the trigger just fired.
            Preset(this.traces, this.retrieval);
            InterlacedList<ExtendedSample<IQualifiedDouble>> current;
            // Each step index keeps one list that later triggers of the same step add to, for
            // example further interlace passes.
            if (!this.traces.ContainsKey(this.retrieval.StepIndex))
            {
                current = this.traces[this.retrieval.StepIndex] = new InterlacedList<ExtendedSample<IQualifiedDouble>>();
            }else
            {
                current = this.traces[this.retrieval.StepIndex];
            }

            // Splits the samples into equal runs, one per division; for example 10 samples in 2
            // divisions give runs of 5 taken from positions 0 and 5. Even and odd divisions get
            // different directional offsets.
            for (int division = 0, divisions = this.retrieval.SampleDivision, prime = this.retrieval.SampleCount / divisions; division < divisions; division++)
            {
                int sequence = Interlace.PredicateCompleteAlignment(this.retrieval) * division;
                int appointment = this.retrieval.SampleIndexGain;

                current.Arrange(sequence, Interlace.PredicateDirectionalOffset((division % 2) == 0, this.retrieval), appointment, samples, prime * division, prime);
            }

            // Records every step's traces under this retrieval's key, not only the current step.
            this.recorder.Record(key, this.traces);

            // When nothing follows, this key's traces become the tracked last result.
            if (retrieval.SampleCount == 0)
            {
                this.TrackLast(key);
            }

            ITrace<double, double> trace;

            try
            {
                trace = new CompactTrace<double, double>(this.retrieval.StepIndex, scoping, Tracer.CreateSampleArray(current.Values));
            }
            finally
            {
                // The new setting replaces the old one even if building the trace throws, so the
                // next read matches the trigger actually fired.
                this.retrieval = retrieval;
            }

            return trace;
        }


        private void TrackLast(TraceTrackKey key)
        {
            this.tracker.Track(key, this.traces);
        }

        /// <summary>
        /// Tracks an empty key with no traces; used when a trace starts with no channels
        /// configured.
        /// </summary>
        private void TrackEmpty()
        {
            this.tracker.Track(TraceTrackKey.Empty, new SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>>());
        }


        /// <summary>
        /// Reads the trace samples, then in a finally block reads the direct samples, so those
        /// buffers are drained even when the trace read fails or throws.
        /// </summary>
        private bool Retrieve(IExtendedSampleFinder<IQualifiedDouble> finder, out Range<double, double> scoping, out List<ExtendedSample<IQualifiedDouble>> samples, TraceTrackKey key)
        {
            try
            {
                return this.RetrieveTraceSamples(finder, out scoping, out samples, key);
            }
            finally
            {
                this.RetrieveDirectSamples();
            }
        }

        /// <summary>
        /// Adapter handed to the common reader as its abort check.
        /// </summary>
        private bool isAborting()
        {
	     
	    return this.Aborting;

        }

        /// <summary>
        /// Waits out the hold time in 1500 ms chunks, checking for abort between them, then reads
        /// the retrieval's sample count; it returns false on abort, asserted error or a timeout
        /// after an abort.
        /// </summary>
        private bool RetrieveTraceSamples(IExtendedSampleFinder<IQualifiedDouble> finder, out Range<double, double> scoping, out List<ExtendedSample<IQualifiedDouble>> samples, TraceTrackKey key)
        {
            // The scoping comes from the current setting, so ContinueTracing's later scope
            // assignment uses the range fixed at trigger time.
            scoping = retrieval.Scoping;
            samples = null;
            
            bool aborted = false;
            
            // A timeout before any abort leaves aborted false, so the loop retries the whole pass,
            // hold-time wait included.
            while (!this.ErrorAsserted)
            {
                try
                {
                    // Hold time is treated as seconds; for example 4.0 s is 4000 ms, giving two
                    // 1500 ms chunks and a 1000 ms remainder.
                    int quotient = (int)(this.common.Measurement.HoldTime.Value * 1000d / 1500d);
                    int remainder = ((int)(this.common.Measurement.HoldTime.Value * 1000d)) % 1500;
                    
                    for (int count = 0; count < quotient; count++)
                    {
                        Thread.Sleep(1500);

                        // An abort during the wait stops the trigger, waits for the units to
                        // complete and leaves the chunk loop; the check at the bottom of the loop
                        // then ends the retrieval.
                        if (this.Aborting)
                        {
			    
                            this.trig.Abort();

                            this.WaitForCompletion();

                            aborted = true;

                            break;

                        }
                    }

                    if (!this.Aborting)
                    {
                        Thread.Sleep(remainder);

			// Lets the reader see an abort while it is blocked reading.
			this.common.Reader.IsAborted = new DataFmtIEEE754Reader.IsAbortedDelegate(this.isAborting); 
                        bool sampled = common.Read(this.retrieval.SampleCount, out samples, finder, key);

                        // An abort during the read stops the trigger, but the read's own result is
                        // still returned.
                        if (this.Aborting)
                        {
                            this.trig.Abort();

                            this.WaitForCompletion();

                            aborted = true;
                        }

                        return sampled;
                    }
                }
                catch (Instrumentation.Bus.ServiceInterface.TimeoutException)
                {
                    // After an abort, a timeout ends the retrieval rather than retrying.
                    if (aborted)
                    {
                        break;
                    }
                }

                if (this.Aborting)
                {
		     
                    this.trig.Abort();

                    this.WaitForCompletion();

                    aborted = true;

                    break;

                }
            }

            return false;
        }

        /// <summary>
        /// Drains each direct-sampling channel whose Flush reports pending data, retrying Feed on
        /// timeouts, then evaluates any enabled arithmetic over the sampled buffers.
        /// </summary>
        private void RetrieveDirectSamples()
        {
            // The braces below only scope the loop; the channel list is empty while direct
            // sampling is disabled.
            IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> channels = this.sampling();
            {
                for (int count = 0; count < channels.Count && !this.ErrorAsserted; count++)
                {
                    ISmuDirectSamplerOperation sampler = channels[count].Value.Operation;
                      
                    if (sampler.Flush()) 
                    {
                        do
                        {
                            try
                            {
                                sampler.Feed();
                            }
                            catch (Instrumentation.Bus.ServiceInterface.TimeoutException)
                            {
                                 // In a do-while loop, continue jumps to the condition, so a
                                 // timed-out Feed is retried until it succeeds or an abort starts.
                                 continue;
                            }

                            break;
                        }
                        while (!this.Aborting);
                    }
                }

                if (this.arithmetics.CountEnabled() > 0)
                {
                    this.ApplyArithmetics(channels);
                }
            }
        }


        /// <summary>
        /// Used while direct sampling is disabled.
        /// </summary>
        private IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> EnumerateNoDirectSampling()
        {
            return new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>();
        }

        /// <summary>
        /// Lists the primary, secondary and bias channels that are assigned and support direct
        /// sampling, enabling each one whose voltage or current name is an arithmetic operand.
        /// </summary>
        private IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> EnumerateDirectSampling()
        {
            IList<string> names = this.arithmetics.EnumerateOperands();

            List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> enableds = new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>();

            if (IvTracer.TestDirectSamplingOperability(this.primarySweep.Channel))
            {
                KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> entry;

                entry = new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(this.primarySweep.Channel, this.primarySweep.Channel.DirectSampling);
                enableds.Add(IvTracer.SwitchSampling(entry, names));
            }

            if (IvTracer.TestDirectSamplingOperability(this.secondarySweep.Channel))
            {
                KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> entry;

                entry = new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(this.secondarySweep.Channel, this.secondarySweep.Channel.DirectSampling);
                enableds.Add(IvTracer.SwitchSampling(entry, names));
            }

            for (int count = 0; count < this.bias.Count; count++)
            {
                SmuIvBiasChannelSetting channel = this.bias[count];

                if (IvTracer.TestDirectSamplingOperability(channel))
                {
                    KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> entry;

                    entry = new KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>(channel, channel.DirectSampling);
                    enableds.Add(IvTracer.SwitchSampling(entry, names));
                }
            }

            return enableds;
        }

        /// <summary>
        /// Returns the non-null channels in the order primary, secondary, then bias; the data
        /// readers are preset from this list.
        /// </summary>
        private List<ISmuChannelUnitSetting> EnumerateAssignedChannels()
        {
            List<ISmuChannelUnitSetting> channels = new List<ISmuChannelUnitSetting>();

            if (!this.primarySweep.Channel.IsNull)
            {
                channels.Add(this.primarySweep.Channel);
            }

            if (!this.secondarySweep.Channel.IsNull)
            {
                channels.Add(this.secondarySweep.Channel);
            }

            for (int count = 0; count < this.bias.Count; count++)
            {
                ISmuChannelUnitSetting channel = this.bias[count];

                if (!channel.IsNull)
                {
                    channels.Add(channel);
                }
            }

            return channels;
        }

        /// <summary>
        /// Performs the full setup of a trace: channel configuration, per-channel common settings,
        /// sweeps and bias. It then fires the first trigger and returns the retrieval setting for
        /// its samples.
        /// </summary>
        private RetrievalSetting SetUpAndTrigger()
        {
            ArrayList uioChannels = new ArrayList();
            ArrayList biasChannels = new ArrayList();

            #region "TracerTest"  
	    // With no channels, an empty track is recorded and the trigger exception ends the cycle
	    // through FinishTracing.
	    if(this.channelConfiguration.Count == 0)
            {
               this.TrackEmpty();
               
               throw new TraceTriggerException();

            }
            #endregion

            #region "Tracer, TracerSplit"
            // Offline, the channel setup throws and is ignored, so the rest of the setup still
            // runs.
            try
            {
                this.channelConfiguration.SetUp();
            }
            catch (Instrumentation.Models.Spa.Primitives.ServiceInterface.OfflineOperationException)
            {
            }

            // Caches the primary channel's output mode and channel number on the sweep setting
            // before the sweep is set up.
            if (!this.primarySweep.Channel.IsNull)
            {
                this.primarySweep.outputMode = this.primarySweep.Channel.OutputMode;
                this.primarySweep.chNumInfo = this.primarySweep.Channel.GetChNumInfo();
            }

            // Restarts interlacing and stepping, so the trace begins at step 0.
            this.primarySweep.ResetInterlacing();
            this.secondarySweep.ResetStep();

            // The readers are preset here and again after the channel setups, so the second pass
            // sees the configured channels.
            this.common.PresetDataReaders(this.scope.Datum, this.EnumerateAssignedChannels(), this.arithmetics);

            // Index pairs with the Unindex in SetDown.
            this.common.Measurement.DirectSampling.Sync().Index();

            this.common.Measurement.AutoSweepAborting = this.TestOutputVoltageComparison();

            this.frame.SetUp();

            // These registrations are undone in SetDown; without that they would accumulate from
            // run to run.
            this.secondarySweep.RegisterTriggerCountChangedCallbacks(this.primarySweep.Common);
            this.bias.RegisterTriggerCountChangedCallbacks(this.primarySweep.Common);

            // The common setting is retargeted to each assigned channel and set up once per
            // channel; every bias entry gets this, without a null check.
            if (!this.primarySweep.Channel.IsNull)
            {
                Channel channel = this.primarySweep.Channel.GetChNumInfo();

                this.common.SetChNumInfo(channel);
                this.common.SetUp();
                
                uioChannels.Add(channel);
                biasChannels.Add(channel);
            }

            if (!this.secondarySweep.Channel.IsNull)
            {
                Channel channel = this.secondarySweep.Channel.GetChNumInfo();

                this.common.SetChNumInfo(channel);
                this.common.SetUp();
                
                uioChannels.Add(channel);
                biasChannels.Add(channel);
            }

            for (int count = 0; count < this.bias.Count; count++)
            {
                Channel channel = this.bias[count].GetChNumInfo();

                this.common.SetChNumInfo(channel);
                this.common.SetUp();
                
                uioChannels.Add(channel);
                biasChannels.Add(channel);
            }


            this.primarySweep.SetUp();
            this.secondarySweep.SetUp();
            this.bias.SetUp();

            this.common.PresetDataReaders(this.scope.Datum, this.EnumerateAssignedChannels(), this.arithmetics);

            // The buffer is cleared before triggering, so the first read sees only this trigger's
            // data.
            this.cuio.ClearBuffer();

            // Both collections hold the same channels in the same order; they are kept for the
            // re-triggers.
            this.moniCh = new ChannelCollection((Channel[])uioChannels.ToArray(typeof(Channel)));
            this.biasCh = new ChannelCollection((Channel[])biasChannels.ToArray(typeof(Channel)));

            this.trig.ApplyTriggerSequence(this.biasCh, this.moniCh);

            this.trig.UpdateHighVoltageLamp();

            // True marks the first trigger of the trace; UpdateAndTrigger passes false.
            this.trig.Trigger(true, this.biasCh, this.moniCh);

            this.trig.AssertDioTrigger();

            #endregion

            // Traceable only when no traces exist yet, which after StartTracing's clear is the
            // case; a setup reached from UpdateAndTrigger with traces present gives false, and
            // Preset then empties the old step traces.
            return new RetrievalSetting(this.primarySweep, this.secondarySweep, this.PredicateScoping(), this.traces.Count == 0);
        }

        /// <summary>
        /// Advances to the next sweep point and re-triggers with only the changed settings, or
        /// redoes the full setup when the channel configuration is no longer applied; the returned
        /// setting describes the new trigger's samples.
        /// </summary>
        private RetrievalSetting UpdateAndTrigger()
        {
            if (!this.channelConfiguration.Applied)
            {
                return this.SetUpAndTrigger();
            }

            #region "Tracer, TracerSplit"
            // Waits until the previous trigger has completed before any setting is changed.
            this.WaitForCompletion();
            #endregion

            #region "Tracer - not grouped by SU, not grouped by C_ch, merged similar, grouped by operation"

            this.primarySweep.Recover();
            // The counters cascade: the secondary steps only when the duplex index wraps to 0.
            if (this.primarySweep.Duplex.IndexNext() == 0)
            {
                this.secondarySweep.StepNext();
                // && short-circuits, so interlacing advances only when the step counter has
                // wrapped; when it also wraps and the Circulation count is completed, a
                // zero-sample setting ends the trace.
                if (this.secondarySweep.StepCounter == 0 && this.primarySweep.Interlacing.IndexNext() == 0 && Circulation.Count().Completed)
                {
                    return new RetrievalSetting(0);
                }
            }

            // Pairs the traceable flag with the commands for the settings that changed.
            var x = this.ConfineUpdates();
            var updates = x.Value;
            // A change restarts the steps; the re-collect after a common-setting change finds all still
            // and must not make the old step traces traceable again.
            bool traceable = x.Key;


            // Common changes apply to every channel: the same updates are cached and written once
            // per assigned channel after retargeting the common setting, primary and secondary
            // first, then every bias entry.
            if (this.commonUpdateFlag)
            {
                if (!this.primarySweep.Channel.IsNull)
                {
                    this.common.SetChNumInfo(this.primarySweep.Channel.GetChNumInfo());

                    for (int count = 0; count < updates.Count; count++)
                    {
                        ICommand command = updates[count].Cache();

                        this.cuios[command.Channel.FrameIndex].Write(command);
                    }
                }

                if (!this.secondarySweep.Channel.IsNull)
                {
                    this.common.SetChNumInfo(this.secondarySweep.Channel.GetChNumInfo());

                    for (int count = 0; count < updates.Count; count++)
                    {
                        ICommand command = updates[count].Cache();                                
                        
                        this.cuios[command.Channel.FrameIndex].Write(command);
                    }
                }

                for (int index = 0; index < this.bias.Count; index++)
                {
                    this.common.SetChNumInfo(this.bias[index].GetChNumInfo());

                    for (int count = 0; count < updates.Count; count++)
                    {
                        ICommand command = updates[count].Cache();

                        this.cuios[command.Channel.FrameIndex].Write(command);
                    }
                }

                this.commonUpdateFlag = false;

                // Collects again after the flag is cleared, now also taking in sweep and bias
                // changes; the result stays traceable only if both collections were.
                x = this.ConfineUpdates();
                updates = x.Value;
                traceable &= x.Key;
            }

            // Each cached command is written to the control unit of its own channel's frame.
            for (int count = 0; count < updates.Count; count++)
            {
                ICommand command = updates[count].Cache();

                this.cuios[command.Channel.FrameIndex].Write(command);
            }

            this.cuio.ClearBuffer();


            // High-voltage status and the lamp are refreshed only when something was written.
            if (updates.Count > 0)
            {
                this.common.UpdateHighVoltageStatus();
                this.secondarySweep.UpdateHighVoltageStatus();
                this.primarySweep.UpdateHighVoltageStatus();
                this.trig.UpdateHighVoltageLamp();
            }

            
            // False marks a re-trigger, which reuses the channel collections from the setup.
            this.trig.Trigger(false, this.biasCh, this.moniCh);

            this.trig.AssertDioTrigger();

            this.secondarySweep.Confine();

            // The scope is recomputed because the updates may have changed the sweep ranges.
            return new RetrievalSetting(this.primarySweep, this.secondarySweep, this.PredicateScoping(), traceable);
           
             #endregion
        }

        /// <summary>
        /// Gathers the pending setting commands and reports whether the existing step traces remain
        /// valid. Changed data readers or settings that are not still restart stepping and return
        /// false; otherwise true.
        /// </summary>
        private KeyValuePair<bool, IList<ICommandCache>> ConfineUpdates()
        {
            // Syncs direct sampling before the readers and settings are compared.
            this.common.Measurement.DirectSampling.Sync();

            this.common.Measurement.AutoSweepAborting = this.TestOutputVoltageComparison();

            List<ICommandCache> updates = new List<ICommandCache>();

	    // A true result from presetting the readers means the data layout changed, so stepping and
	    // interlacing restart and the updates are collected fresh.
	    if (this.common.PresetDataReaders(this.scope.Datum, this.EnumerateAssignedChannels(), this.arithmetics))
            {
                this.secondarySweep.ResetStep();
                this.primarySweep.ResetInterlacing();

                this.common.Measurement.DirectSampling.Sync();

                this.ConfineSetting(updates);

                return new KeyValuePair<bool, IList<ICommandCache>>(false, updates);
            }

            // Settings that are not still are collected again after the restart, so the command
            // list matches the restarted state.
            if (!this.ConfineSetting(updates))
            {
                updates.Clear();

                // Only the step counter is reset here, not the whole step setting as on the
                // reader-change path.
                this.secondarySweep.ResetStepCounter();
                this.primarySweep.ResetInterlacing();

                this.common.Measurement.DirectSampling.Sync();

                this.ConfineSetting(updates);

                return new KeyValuePair<bool, IList<ICommandCache>>(false, updates);
            }

            return new KeyValuePair<bool, IList<ICommandCache>>(true, updates);
        }

        /// <summary>
        /// Collects update commands into the list and returns whether all checked settings are
        /// still; when the common setting has updates, only it is collected, and the flag defers
        /// the sweep and bias settings to the next collection.
        /// </summary>
        private bool ConfineSetting(List<ICommandCache> updates)
        {
            bool stillness = true;

            stillness &= this.common.TestStillness();

            // A non-zero count of common updates sets commonUpdateFlag; UpdateAndTrigger then
            // writes them per channel and collects again.
            if (this.common.CollectUpdates(updates) != 0)
            {
                this.commonUpdateFlag = true;
            }
            else
            {
                stillness &= this.primarySweep.TestStillness();
                this.primarySweep.CollectUpdates(updates);

                stillness &= this.secondarySweep.TestStillness();
                this.secondarySweep.CollectUpdates(updates);

                stillness &= this.bias.TestStillness();
                this.bias.CollectUpdates(updates);
            }

            // Re-presets the readers after collection; the result is not used here.
            this.common.PresetDataReaders(this.scope.Datum, this.EnumerateAssignedChannels(), this.arithmetics);

            return stillness;
        }

        /// <summary>
        /// Offline, set-down of the channel configuration fails and is ignored; the rest runs all the
        /// same, or the callbacks each set-up registers would pile up run after run.
        /// </summary>
        private void SetDown()
        {
            try
            {
                this.WaitForCompletion();

                this.channelConfiguration.SetDown();
            }
            catch (Instrumentation.Models.Spa.Primitives.ServiceInterface.OfflineOperationException)
            {
            }
            finally
            {
                // Undoes the Index done in SetUpAndTrigger.
                this.common.Measurement.DirectSampling.Unindex();

                this.secondarySweep.UnregisterTriggerCountChangedCallbacks(this.primarySweep.Common);
                this.bias.UnregisterTriggerCountChangedCallbacks(this.primarySweep.Common);
            }
        }


        /// <summary>
        /// Answers the pulse setting with the timing of the primary, the secondary and each bias
        /// channel in that order; the enabled argument is not used and unassigned channels are not
        /// filtered out.
        /// </summary>
        private IList<ISmuPulseChannelTiming> PredicatePulseChannelTiming(bool enabled)
        {
            List<ISmuPulseChannelTiming> timings = new List<ISmuPulseChannelTiming>();

            timings.Add(this.primarySweep.PulseChannelTiming);
            timings.Add(this.secondarySweep.PulseChannelTiming);

            for (int count = 0; count < this.bias.Count; count++)
            {
                timings.Add(this.bias[count].PulseTiming);
            }

            return timings;
        }

        /// <summary>
        /// True when any assigned primary, secondary or bias channel supports output voltage
        /// comparison; the result sets AutoSweepAborting.
        /// </summary>
        private bool TestOutputVoltageComparison()
        {
            if (!this.primarySweep.Channel.IsNull && this.primarySweep.Channel.OutputVoltageComparisonApplicable)
                return true;

            if (!this.secondarySweep.Channel.IsNull && this.secondarySweep.Channel.OutputVoltageComparisonApplicable)
                return true;

            for (int i = 0; i < this.bias.Count; i++)
            {
                SmuIvBiasChannelSetting channel = this.bias[i];
                if (!channel.IsNull && channel.OutputVoltageComparisonApplicable)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Binds each sampled channel's voltage and current buffers and each arithmetic sampler to
        /// a shared indexer. It composes the operator stacks and evaluates them at points stepped
        /// from the delay to delay plus duration.
        /// </summary>
        private void ApplyArithmetics(IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> channels)
        {
            ISmuDirectSamplingCommonSetting sampling = this.common.Measurement.DirectSampling;

            double delay = sampling.Delay.Value;
            double duration = sampling.Duration.Value;

            // Every operand reads through this one indexer, so setting its Index moves all of them
            // to the same time point together.
            ArithmeticVariableIndexer<double> indexer = new ArithmeticVariableIndexer<double>(delay);

            IList<KeyValuePair<string, IArithmeticOperand>> operands = new List<KeyValuePair<string, IArithmeticOperand>>();
            {
                for (int count = 0; count < channels.Count; count++)
                {
                    KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> channel = channels[count];

                    // Each channel adds two operands, its voltage under VName and its current
                    // under IName, both reading the same sampling buffer.
                    operands.Add(new KeyValuePair<string, IArithmeticOperand>(channel.Key.VName, new ArithmeticVariableSequence<double>(indexer, new SmuVoltageSampleAccessor(channel.Value.Buffer))));
                    operands.Add(new KeyValuePair<string, IArithmeticOperand>(channel.Key.IName, new ArithmeticVariableSequence<double>(indexer, new SmuCurrentSampleAccessor(channel.Value.Buffer))));
                }

                // The samplers are reset for the current delay and duration before they are bound
                // as operands.
                IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> samplers = this.arithmetics.ResetSamplers(delay, duration);

                for (int count = 0; count < samplers.Count; count++)
                {
                    KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer> sampler = samplers[count];

                    operands.Add(new KeyValuePair<string, IArithmeticOperand>(sampler.Key.ID, new ArithmeticVariableSequence<double>(indexer, sampler.Value)));
                }
            }

            IList<IList<IArithmeticOperator>> stacks = new List<IList<IArithmeticOperator>>();

            this.arithmetics.Compose(operands, stacks);

            double temporal = 2e-6;

            // Splits the duration into divisions of about 2e-6 each; the loop below evaluates at
            // divisions plus one points, both ends included.
            int divisions = LinearInterpolation.Divide(duration, temporal);

            double minimum = delay;
            double maximum = delay + duration;

            for (int step = 0; step <= divisions; step++)
            {
                indexer.Index = LinearInterpolation.Interpolate(step, minimum, maximum, divisions);

                ArithmeticBinomial.Operate(stacks);
            }
        }


        /// <summary>
        /// Produces synthetic samples for offline use, paced so that each call waits about the
        /// measurement interval times the previous call's sample count.
        /// </summary>
        private bool RetrieveRandom(IExtendedSampleFinder<IQualifiedDouble> finder, out Range<double, double> scoping, out List<ExtendedSample<IQualifiedDouble>> samples, TraceTrackKey key)
        {
            // The previous call's elapsed time is taken off the planned interval; for example, 50
            // samples at 0.01 s plan 0.5 s, and with 0.2 s elapsed the call sleeps 0.3 s. On the
            // first call both are zero, so there is no sleep.
            this.timer.Stop();

            this.interval -= this.timer.Elapsed;

            if (this.interval > TimeSpan.Zero)
            {
                Thread.Sleep(this.interval);
            }

            scoping = this.PredicateScoping();

            // As many samples as the retrieval arranges: a double sweep's return leg and an interlace pass
            // differ from the primary's step count.
            int count = this.retrieval.SampleCount;

            // Without a primary channel, X starts at the scope's midpoint instead of its minimum.
            double xmin = this.primarySweep.Channel.IsNull ? 
                ((scoping.Minimum.X + scoping.Maximum.X) / 2d) : 
                scoping.Minimum.X;
            double xmax = scoping.Maximum.X;
            double ynoise = scoping.Maximum.Y * 0.1;
            // Y rises with the secondary step; for example, with a Y maximum of 1.0 at step 2 of 4
            // the level is 0.5, and the noise adds up to 0.1 more.
            double ylevel = scoping.Maximum.Y * this.secondarySweep.StepIndex / this.secondarySweep.StepCount;

            samples = new List<ExtendedSample<IQualifiedDouble>>(count);

            for (int sequence = 0, last = count - 1; sequence < count; sequence++)
            {
                // X is spread linearly from xmin to xmax; a single sample sits at xmin.
                IQualifiedDouble x = new FullScaleQualifiedDouble(last == 0 ? xmin : LinearInterpolation.Interpolate(sequence, xmin, xmax, last));
                IQualifiedDouble y = new FullScaleQualifiedDouble(ylevel + ynoise * this.random.NextDouble());
                
                samples.Add(finder.Find(new ExtendedSample<IQualifiedDouble>(x, y)));
            }

            this.interval = TimeSpan.FromSeconds(common.Measurement.Interval * count);
            this.timer = Stopwatch.StartNew();

            // Reports failure when aborting, which makes ContinueTracing end the cycle.
            return !this.Aborting;
        }


        /// <summary>
        /// Prepares the trace store for the samples of a retrieval: a non-traceable retrieval
        /// empties it, and the first step of a traceable one trims steps beyond the current step
        /// count.
        /// </summary>
        private static void Preset(SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces, RetrievalSetting retrieval)
        {
            if (!retrieval.Traceable)
            {
                Empty(traces, retrieval);
                return;
            }

            if (retrieval.StepIndex == 0)
            {
                Resize(traces, retrieval);
            }
        }

        /// <summary>
        /// Removes the traces whose step index is not below the step count.
        /// </summary>
        private static void Resize(SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces, RetrievalSetting retrieval)
        {
            int count = retrieval.StepCount;
            
            // erase unnecessaries
            IList<int> keys = traces.Keys;
            // Keys are sorted, so the walk from the highest down stops at the first index below
            // the count; for example, keys 0 to 4 with a count of 3 remove 4 and 3, then stop at
            // 2.
            for (int index = keys.Count; index > 0;)
            {
                int key = keys[--index];

                if (key < count)
                {
                    return;
                }
                
                traces.Remove(key);
            }
        }

        /// <summary>
        /// Replaces the lists of steps below the count with fresh empty ones and removes the rest.
        /// </summary>
        private static void Empty(SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> traces, RetrievalSetting retrieval)
        {
            int count = retrieval.StepCount;

            // erase unnecessaries
            IList<int> keys = traces.Keys;
            for (int index = 0; index < keys.Count; index++)
            {
                int key = keys[index];

                if (key < count)
                {
                    traces[key] = new InterlacedList<ExtendedSample<IQualifiedDouble>>();
                }
                else
                {
                    traces.Remove(key);
                    // Removal shifts later keys down by one, so the index steps back to visit the
                    // next key; for example, keys 0 to 3 with a count of 2 empty 0 and 1 and
                    // remove 2 and 3.
                    index--;
                }
            }
        }


        /// <summary>
        /// Direct sampling is possible only on an assigned channel that supports it.
        /// </summary>
        private static bool TestDirectSamplingOperability<T>(ISmuChannelSetting<T> channel)
        {
            return !channel.IsNull && channel.DirectSampling.Supporting;
        }

        private static KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> SwitchSampling(KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator> named, IList<string> operands)
        {
            // This only ever enables a channel; a channel whose names are not operands keeps its
            // current Enabled value.
            if (operands.Contains(named.Key.VName) || operands.Contains(named.Key.IName))
            {
                named.Value.Enabled = true;
            }

            return named;
        }
        /// <summary>
        /// Clears every unit's buffer, then sends an OpcQ query to each unit and parses the reply,
        /// so the method returns only after each unit has answered or its query has run into the
        /// 10000 timeout argument.
        /// </summary>
        private void WaitForCompletion()
        {
            cuios.ClearAllBuffers();
            foreach(IControlUnitIO uio in cuios)
            {
                Instrumentation.Models.TelbeTo.Intrinsics.OpcQR.Parse(uio.QueryAsString(new Instrumentation.Models.TelbeTo.Intrinsics.OpcQ(), 10000));
            }
        }

        private class NullCuioContextLock : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
