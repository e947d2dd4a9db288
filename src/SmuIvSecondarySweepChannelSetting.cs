/*
 * Keeps one SMU channel's secondary-sweep setting as two parts: a sweep "function" object (a
 * voltage or current, staircase or pulse variant) and a pulse setting. The output mode decides
 * which concrete pair is built, both at construction and whenever the base class reports a mode
 * change. Most public and override members return early when the channel is Nullified, and
 * otherwise forward to the function part. They also touch the pulse part only in the VPulse and
 * IPulse modes. Unit changes reassign both parts in a set order so that pulse adjustment is held
 * off while the sweep part changes.
 */
using System;
using Primitives = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Service = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using ChannelDataDecoder = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ChannelDataDecoder;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
    public class SmuIvSecondarySweepChannelSetting : SmuChannelSetting<ISmuSecondarySweepChannelSetting>, ISmuChannelSetting<ISmuSecondarySweepChannelSetting> {
        /// <summary>
        /// The current sweep part, replaced on every mode switch; it also serves as the
        /// operation-range predicate and direct-sampling operator.
        /// </summary>
        private SmuSecondarySweepChannelSetting function;
        /// <summary>
        /// Always recreated alongside the function; it is linked to the function and timing only in
        /// pulse modes.
        /// </summary>
        private SmuPulseChannelSetting pulse;
        private IStepSetting stepping;
        private ISmuPulseTimingConformable pulseTiming;

        /// <summary>
        /// Convenience constructor: binds to a virtual SMU descriptor and starts in Voltage
        /// (staircase) mode.
        /// </summary>
        public SmuIvSecondarySweepChannelSetting(
            Primitives.ISetupContext context, IStepSetting stepping, ISmuPulseTimingConformable pulseTiming
        ) :
            this(context, Primitives.ServiceInterface.SmuDescriptor.CreateVirtual(), SmuOutputMode.Voltage, stepping, pulseTiming) {
        }

        public SmuIvSecondarySweepChannelSetting(
            Primitives.ISetupContext context,
            Service.SmuDescriptor unit,
            SmuOutputMode mode,
            IStepSetting stepping, ISmuPulseTimingConformable pulseTiming) :
            base(context, unit, mode) {
            // Stepping is required because every sweep variant is built from it; a null value is
            // rejected here, before any part is created.
            this.stepping = Typesafe.ThrowForNull(stepping);
            // A null timing is swapped for a null object, so the pulse-mode factories never
            // receive null.
            this.pulseTiming = pulseTiming ?? new NullSmuPulseTimingConformity();
            CreateFor(mode, context, SecureSmu(context, unit), stepping, this.pulseTiming, out this.function, out this.pulse);
        }

        public ISmuPulseChannelTiming PulseTiming {
            get {
                // Only pulsed sweeps have meaningful timing; a nullified channel or a staircase
                // mode gets an empty timing object instead of the unlinked pulse part.
                if (Nullified || !IsPulsed(this.function)) {
                    return new NullSmuPulseChannelTiming();
                }

                return this.pulse;
            }
        }

        public bool OutputVoltageComparisonApplicable {
            get {
                // True when a nonzero voltage comparison is set or power comparison applies; for
                // example 0.0 with no power comparison gives false.
                return this.function.OutputVoltageComparison.Value != 0d || this.function.OutputPowerComparisonApplicable;
            }
        }

        #region SmuChannelSetting

        public void Confine() {
            if (Nullified) {
                return;
            }

            this.function.Confine();
        }

        /// <summary>
        /// Reports whether nothing is waiting to be sent; a nullified channel counts as still.
        /// </summary>
        public bool TestStillness() {
            if (Nullified) {
                return true;
            }

            var stillness = true;

            switch (OutputMode) {
            case SmuOutputMode.IPulse:
            case SmuOutputMode.VPulse:
                // The throwaway list only serves to count pending pulse updates; any update (count
                // above 0) makes the channel not still.
                stillness &= 0 == this.pulse.CollectUpdates(new List<ICommandCache>());
                break;
            }

            return stillness && this.function.TestStillness();
        }

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SecondarySweepChannelEntry> xfer) {
            if (Nullified) {
                return;
            }

            // The reader is looked up by the entry's string name; the sweep section is always
            // read, while the pulse section is read only in pulse modes.
            ISetReader reader = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref reader);

            this.function.Read(Xfer.Argue<ISetReader, IvTracerSettingXferEntry.SweepChannelEntry>(reader, xfer.Entry.Sweep));

            switch (OutputMode) {
            case SmuOutputMode.IPulse:
            case SmuOutputMode.VPulse:
                this.pulse.Read(Xfer.Argue<ISetReader, IvTracerSettingXferEntry.PulseChannelEntry>(reader, xfer.Entry.Pulse));
                break;
            }
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SecondarySweepChannelEntry> xfer) {
            if (Nullified) {
                return;
            }

            ISetWriter writer = null;
            // Mirrors Read: the writer is found by the entry name, the sweep section is always
            // written, and the pulse section only in pulse modes.
            xfer.IO.Get(xfer.Entry.ToString(), ref writer);

            this.function.Write(Xfer.Argue<ISetWriter, IvTracerSettingXferEntry.SweepChannelEntry>(writer, xfer.Entry.Sweep));

            switch (OutputMode) {
            case SmuOutputMode.IPulse:
            case SmuOutputMode.VPulse:
                this.pulse.Write(Xfer.Argue<ISetWriter, IvTracerSettingXferEntry.PulseChannelEntry>(writer, xfer.Entry.Pulse));
                break;
            }
        }

        protected override ISmuOperationRangePredicate OperationRange {
            get {
                return this.function;
            }
        }

        protected override void CollectSetting(List<ICommandCache> commands) {
            if (Nullified) {
                return;
            }

            // Sweep commands are appended before pulse commands, so pulse settings follow the
            // sweep in the command list.
            this.function.Collect(commands);

            switch (OutputMode) {
            case SmuOutputMode.IPulse:
            case SmuOutputMode.VPulse:
                this.pulse.Collect(commands);
                break;
            }
        }

        protected override int PredicateOutputOrder() {
            return this.function.OutputOrder;
        }

        protected override SmuOutputFunction PredicateOutputFunction() {
            // This channel always reports the Sweep output function, whichever mode it is in.
            return SmuOutputFunction.Sweep;
        }

        protected override ISmuSecondarySweepChannelSetting GetFunction() {
            return this.function;
        }

        protected override ISmuPulseChannelSetting GetPulse() {
            return this.pulse;
        }

        protected override ISmuDirectSamplingOperator GetDirectSampling() {
            return this.function;
        }

        protected override void ConformToUnit(Service.SmuDescriptor unit) {
            // Both parts must move to the same SMU obtained here.
            var smu = SecureSmu(unit);

            //単位ユニットの切り替え中にパルスは未定義になり配信エラー(参照範囲外)になるので、一時的に値を取り込ませない
            this.pulse.SuspendAdjustment();
            // The finally block restores pulse adjustment even if assigning the function throws,
            // so the pulse part is never left suspended.
            try {
                this.function.Assign(smu);
            } finally {
                this.pulse.ResumeAdjustment();
            }
            // The pulse part is assigned only after the function already holds the new SMU.
            this.pulse.Assign(smu);
        }

        protected override void ConformToOutputOrder(int value) {
            this.function.OutputOrder = value;
        }

        protected override void ConformToOutputMode(SmuOutputMode mode) {
            this.SwitchTo(mode);
        }

        /// <summary>
        /// Asks the function which channel, decoders and generator serve the given voltage and
        /// current data. Only a non-empty decoder array and a non-null generator are added to the
        /// caller's lists, so these lists can stay unchanged.
        /// </summary>
        protected override void CollectVI(DatumDescriptor vDatum, DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators) {
            Channel channel = Channel.Null;
            ChannelDataDecoder[] decoders = null;
            ChannelDataGenerator generator = null;

            this.function.SelectVI(vDatum, iDatum, out channel, out decoders, out generator);
            if (decoders != null && 0 < decoders.Length) {
                decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(channel, decoders));
            }
            if (generator != null) {
                generators.Add(generator);
            }
        }

        /// <summary>
        /// Same pattern as CollectVI but for voltage data only; empty decoder arrays and null
        /// generators are skipped.
        /// </summary>
        protected override void CollectV(DatumDescriptor vDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators) {
            Channel channel = Channel.Null;
            ChannelDataDecoder[] decoders = null;
            ChannelDataGenerator generator = null;

            this.function.SelectV(vDatum, out channel, out decoders, out generator);
            if (decoders != null && 0 < decoders.Length) {
                decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(channel, decoders));
            }
            if (generator != null) {
                generators.Add(generator);
            }
        }

        /// <summary>
        /// Same pattern as CollectVI but for current data only; empty decoder arrays and null
        /// generators are skipped.
        /// </summary>
        protected override void CollectI(DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators) {
            Channel channel = Channel.Null;
            ChannelDataDecoder[] decoders = null;
            ChannelDataGenerator generator = null;

            this.function.SelectI(iDatum, out channel, out decoders, out generator);
            if (decoders != null && 0 < decoders.Length) {
                decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(channel, decoders));
            }
            if (generator != null) {
                generators.Add(generator);
            }
        }
        #endregion

        #region Helper

        /// <summary>
        /// Any mode outside the four handled cases throws NotSupportedException, leaving both parts
        /// unchanged.
        /// </summary>
        private void SwitchTo(SmuOutputMode mode) {
            switch (mode) {
            case SmuOutputMode.Voltage:
                this.SwitchToV();
                break;
            case SmuOutputMode.Current:
                this.SwitchToI();
                break;
            case SmuOutputMode.VPulse:
                this.SwitchToVPulse();
                break;
            case SmuOutputMode.IPulse:
                this.SwitchToIPulse();
                break;
            default:
                throw new NotSupportedException("SmuOutputMode: " + mode.ToString());
            }
        }

        private void SwitchToV() {
            // The "as" cast passes the current function only when it is a voltage-sweep setting,
            // so its values are copied. For example, a current-mode function casts to null and a
            // fresh voltage staircase is built from context and stepping.
            CreateForVStaircase(Context, SecureSmu(Context, Unit), this.stepping, this.function as SmuSecondaryVSweepChannelSetting, out this.function, out this.pulse);
        }

        private void SwitchToI() {
            // A current-sweep function is copied; a voltage-sweep one casts to null and a fresh
            // current staircase is created.
            CreateForIStaircase(Context, SecureSmu(Context, Unit), this.stepping, this.function as SmuSecondaryISweepChannelSetting, out this.function, out this.pulse);
        }

        private void SwitchToVPulse() {
            // Carries over a voltage-sweep function when the cast succeeds. The new pulse part is
            // linked to the new function and the shared timing.
            CreateForVPulse(Context, SecureSmu(Context, Unit), this.stepping, this.pulseTiming, this.function as SmuSecondaryVSweepChannelSetting, out this.function, out this.pulse);
        }

        private void SwitchToIPulse() {
            // Carries over a current-sweep function when the cast succeeds. The new pulse part is
            // linked to the new function and the shared timing.
            CreateForIPulse(Context, SecureSmu(Context, Unit), this.stepping, this.pulseTiming, this.function as SmuSecondaryISweepChannelSetting, out this.function, out this.pulse);
        }

        /// <summary>
        /// Constructor-time factory: it passes null as the previous setting, so every part is built
        /// fresh from context, SMU and stepping.
        /// </summary>
        private static void CreateFor(SmuOutputMode mode, Primitives.ISetupContext context, Primitives.Smu smu, IStepSetting stepping, ISmuPulseTimingConformable pulseTiming, out SmuSecondarySweepChannelSetting function, out SmuPulseChannelSetting pulse) {
            switch (mode) {
            case SmuOutputMode.Voltage:
                CreateForVStaircase(context, smu, stepping, null, out function, out pulse);
                break;
            case SmuOutputMode.Current:
                CreateForIStaircase(context, smu, stepping, null, out function, out pulse);
                break;
            case SmuOutputMode.VPulse:
                CreateForVPulse(context, smu, stepping, pulseTiming, null, out function, out pulse);
                break;
            case SmuOutputMode.IPulse:
                CreateForIPulse(context, smu, stepping, pulseTiming, null, out function, out pulse);
                break;
            default:
                throw new NotSupportedException("SmuOutputMode: " + mode.ToString());
            }
        }

        private static void CreateForVStaircase(Primitives.ISetupContext context, Primitives.Smu smu, IStepSetting stepping, SmuSecondaryVSweepChannelSetting vSetting, out SmuSecondarySweepChannelSetting function, out SmuPulseChannelSetting pulse) {
            // A null previous setting means build from scratch; otherwise the copy constructor
            // takes over the earlier voltage-sweep values.
            function = (null == vSetting) ? new SmuSecondaryVStaircaseSweepChannelSetting(context, smu, stepping) : new SmuSecondaryVStaircaseSweepChannelSetting(vSetting);
            // Staircase modes get a pulse part that is bound only to context and SMU, with no link
            // to the sweep or timing.
            pulse = new SmuPulseChannelSetting(context, smu);
        }

        private static void CreateForIStaircase(Primitives.ISetupContext context, Primitives.Smu smu, IStepSetting stepping, SmuSecondaryISweepChannelSetting iSetting, out SmuSecondarySweepChannelSetting function, out SmuPulseChannelSetting pulse) {
            function = (null == iSetting) ? new SmuSecondaryIStaircaseSweepChannelSetting(context, smu, stepping) : new SmuSecondaryIStaircaseSweepChannelSetting(iSetting);
            pulse = new SmuPulseChannelSetting(context, smu);
        }

        private static void CreateForVPulse(Primitives.ISetupContext context, Primitives.Smu smu, IStepSetting stepping, ISmuPulseTimingConformable pulseTiming, SmuSecondaryVSweepChannelSetting vSetting, out SmuSecondarySweepChannelSetting function, out SmuPulseChannelSetting pulse) {
            // The concrete pulse-sweep instance is kept in a local because it is also handed to
            // the pulse part, which needs the specific type.
            var work = (null == vSetting) ? new SmuSecondaryVPulseSweepChannelSetting(context, smu, stepping) : new SmuSecondaryVPulseSweepChannelSetting(vSetting);
            function = work;
            // Linking the pulse part to this sweep instance and the timing is what makes pulse
            // timing available in VPulse mode.
            pulse = new SmuPulseChannelSetting(context, smu, work, pulseTiming);
        }

        private static void CreateForIPulse(Primitives.ISetupContext context, Primitives.Smu smu, IStepSetting stepping, ISmuPulseTimingConformable pulseTiming, SmuSecondaryISweepChannelSetting iSetting, out SmuSecondarySweepChannelSetting function, out SmuPulseChannelSetting pulse) {
            // A null previous setting means build from scratch; otherwise the earlier
            // current-sweep values are copied.
            var work = (null == iSetting) ? new SmuSecondaryIPulseSweepChannelSetting(context, smu, stepping) : new SmuSecondaryIPulseSweepChannelSetting(iSetting);
            function = work;
            // The pulse part shares this sweep instance and the timing, which PulseTiming and
            // CollectSetting rely on in IPulse mode.
            pulse = new SmuPulseChannelSetting(context, smu, work, pulseTiming);
        }

        #endregion

        #region SmuIvSecondarySweepChannelSetting - Conformer

        /// <summary>
        /// Forwards to whichever function instance the current mode installed.
        /// </summary>
        public Channel GetChNumInfo() {
            return this.function.GetChNumInfo();
        }

        /// <summary>
        /// The callbacks go to the current function instance, which the primary sweep's common
        /// setting uses for trigger-count changes.
        /// </summary>
        public void RegisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            this.function.RegisterTriggerCountChangedCallbacks(common);
        }

        /// <summary>
        /// Counterpart to the registration above, also forwarded to the current function instance.
        /// </summary>
        public void UnregisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            this.function.UnregisterTriggerCountChangedCallbacks(common);
        }

        /// <summary>
        /// Depends only on the sweep part; the pulse part is not consulted.
        /// </summary>
        public override bool IsHighVoltage { 
            get { 
                return this.function.IsHighVoltage; 
            } 
        }
        #endregion
    }
}
