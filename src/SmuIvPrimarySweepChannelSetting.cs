/*
 * Configures one SMU channel as the primary sweep source of an IV tracer test. It holds a sweep
 * function object and a companion pulse setting, and both are rebuilt together whenever the output
 * mode changes. Construction and mode switches go through the static CreateFor* factories, which
 * pick a staircase or pulse sweep type for voltage or current output. In pulse modes the factories
 * also link the pulse setting to the new sweep function and the shared pulse timing. Command
 * collection, persistence and stillness checks consult the sweep function first and add the pulse
 * setting only in VPulse or IPulse mode.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Bus.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    /// <summary>
    /// Most members delegate to the current sweep function, so their results follow whichever
    /// function object the last mode switch produced.
    /// </summary>
    public class SmuIvPrimarySweepChannelSetting : SmuChannelSetting<ISmuPrimarySweepChannelSetting>,
        ISmuDataName
    {
        #region Fileds

        /// <summary>
        /// Replaced by a new object on every mode switch rather than mutated; settings carry over
        /// only when the old object is of the matching voltage or current kind.
        /// </summary>
        private SmuPrimarySweepChannelSetting function;
        /// <summary>
        /// Recreated with every function; in staircase modes it is built without a link to the
        /// function or to the pulse timing.
        /// </summary>
        private SmuPulseChannelSetting pulse;
        /// <summary>
        /// Required; it is used whenever a function object has to be built from scratch instead of
        /// copied.
        /// </summary>
        private ISmuSweepPredicate stepping;
        /// <summary>
        /// Never null after construction, so pulse-mode switches always have a timing object to
        /// pass on.
        /// </summary>
        private ISmuPulseTimingConformable pulseTiming;

        #endregion

        /// <summary>
        /// Chains to the full constructor with a virtual SMU descriptor and voltage output mode.
        /// </summary>
        public SmuIvPrimarySweepChannelSetting(
            ISetupContext context,
            ISmuSweepPredicate stepping,
            ISmuPulseTimingConformable pulseTiming)
            :this(context, SmuDescriptor.CreateVirtual(), SmuOutputMode.Voltage, stepping, pulseTiming)
        { }

        public SmuIvPrimarySweepChannelSetting(
            ISetupContext context,
            SmuDescriptor unit,
            SmuOutputMode mode,
            ISmuSweepPredicate stepping,
            ISmuPulseTimingConformable pulseTiming)
            :base(context, unit, mode)
        {
            // The SMU is resolved before the factories run because each new function and pulse
            // object is constructed against it.
            var smu = InstrumentalSetting.SecureSmu(context, unit);

            this.stepping = Typesafe.ThrowForNull(stepping);
            // A missing timing is replaced by a null-object conformity and stored, so later
            // switches into a pulse mode reuse that same instance.
            var tim = this.pulseTiming = pulseTiming ?? new NullSmuPulseTimingConformity();
            // The factory dispatch receives no previous setting, so both objects start from the
            // context, SMU and stepping alone.
            CreateFor(mode, context, smu, this.stepping, tim, out this.function, out this.pulse);
        }

        public ISmuPulseChannelTiming PulseTiming
        {
            get
            {
                // A nullified channel, or a function that IsPulsed rejects, yields a fresh
                // NullSmuPulseChannelTiming; only active pulse modes expose the pulse setting
                // itself.
                return (this.Nullified || !IsPulsed(this.function)) ?
                    new NullSmuPulseChannelTiming() : this.pulse;
            }
        }


        public bool OutputVoltageComparisonApplicable
        {
            get
            {
                // The test is an exact comparison with zero, so any nonzero value, however small,
                // makes the comparison applicable.
                return this.function.OutputVoltageComparison.Value != 0d;
            }
        }


        public void ConformToSweepMode()
        {
            this.function.ConformToSweepMode();
        }

        #region Inheritance

        #region Protected interfaces

        /// <summary>
        /// Delegating to the field means the range always reflects the function created by the
        /// latest mode switch.
        /// </summary>
        protected override ISmuOperationRangePredicate OperationRange
        {
            get
            {
                return this.function;
            }
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            // A nullified channel contributes no commands at all.
            if (this.Nullified) return;
            // Sweep commands are added before pulse commands; the pulse object that exists in
            // staircase modes is never collected.
            this.function.Collect(commands);
            switch (this.OutputMode)
            {
                case SmuOutputMode.VPulse:
                case SmuOutputMode.IPulse:
                    this.pulse.Collect(commands);
                    break;
                default:
                    break;
            }
        }

        protected override int PredicateOutputOrder()
        {
            return this.function.OutputOrder;
        }

        protected override SmuOutputFunction PredicateOutputFunction()
        {
            // Reported as Staircase in every mode, the pulse modes included.
            return SmuOutputFunction.Staircase;
        }

        protected override ISmuPrimarySweepChannelSetting GetFunction() { return this.function; }
        protected override ISmuPulseChannelSetting GetPulse() { return this.pulse; }

        protected override ISmuDirectSamplingOperator GetDirectSampling()
        {
            return this.function;
        }

        #endregion

        #region Protected intrinsics

        /// <summary>
        /// A unit change keeps both existing objects and only reassigns their SMU, so their
        /// settings survive.
        /// </summary>
        protected override void ConformToUnit(SmuDescriptor unit)
        {
            var smu = SecureSmu(unit);
            this.function.Assign(smu);
            this.pulse.Assign(smu);
        }

        protected override void ConformToOutputOrder(int value)
        {
            this.function.OutputOrder = value;
        }

        protected override void ConformToOutputMode(SmuOutputMode mode)
        {
            // SwitchTo replaces both objects first, so the following ConformToSweepMode call acts
            // on the new function.
            this.SwitchTo(mode);
            this.function.ConformToSweepMode();
        }

        #endregion

        #region Private interfaces

        /// <summary>
        /// The function chooses the channel, decoders and generator; a null or empty decoder array
        /// adds no entry, and the generator is added independently of the decoders.
        /// </summary>
        protected override void CollectVI(
            DatumDescriptor vDatum,
            DatumDescriptor iDatum,
            List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries,
            List<ChannelDataGenerator> generators)
        {
            Channel id;
            ChannelDataDecoder[] cds;
            ChannelDataGenerator gen;

            this.function.SelectVI(vDatum, iDatum, out id, out cds, out gen);
            if (cds != null && cds.Length > 0) decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(id, cds));
            if (null != gen) generators.Add(gen);
        }

        /// <summary>
        /// Same pattern as CollectVI, for a voltage datum only.
        /// </summary>
        protected override void CollectV(DatumDescriptor vDatum,
            List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries,
            List<ChannelDataGenerator> generators)
        {
            Channel id;
            ChannelDataDecoder[] cds;
            ChannelDataGenerator gen;

            this.function.SelectV(vDatum, out id, out cds, out gen);
            if (cds != null && cds.Length > 0) decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(id, cds));
            if (null != gen) generators.Add(gen);
        }

        /// <summary>
        /// Same pattern as CollectVI, for a current datum only.
        /// </summary>
        protected override void CollectI(DatumDescriptor iDatum,
            List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries,
            List<ChannelDataGenerator> generators)
        {
            Channel id;
            ChannelDataDecoder[] cds;
            ChannelDataGenerator gen;

            this.function.SelectI(iDatum, out id, out cds, out gen);
            if (cds != null && cds.Length > 0) decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(id, cds));
            if (null != gen) generators.Add(gen);
        }

        #endregion

        #endregion

        #region Private --> Models

        #region Setting functions

        /// <summary>
        /// An unsupported mode throws before any field is touched, so the channel keeps its
        /// previous function and pulse objects.
        /// </summary>
        private void SwitchTo(SmuOutputMode mode)
        {
            switch (mode)
            {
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

        private void SwitchToV()
        {
            // The cast reads the current function before the out parameters overwrite it; if that
            // function is not a SmuPrimaryVSweepChannelSetting, the cast yields null and the
            // staircase is built fresh.
            SmuIvPrimarySweepChannelSetting.CreateForVStaircase(this.Context, InstrumentalSetting.SecureSmu(this.Context, this.Unit), this.stepping
                , this.function as SmuPrimaryVSweepChannelSetting, out this.function, out this.pulse);
        }
        
        private void SwitchToI()
        {
            // Current counterpart of SwitchToV: the cast selects a SmuPrimaryISweepChannelSetting
            // template, or null for a fresh build.
            SmuIvPrimarySweepChannelSetting.CreateForIStaircase(this.Context, InstrumentalSetting.SecureSmu(this.Context, this.Unit), this.stepping
                , this.function as SmuPrimaryISweepChannelSetting, out this.function, out this.pulse);
        }
        
        private void SwitchToVPulse()
        {
            // Pulse switches also pass the stored pulse timing, which the new pulse setting is
            // bound to.
            SmuIvPrimarySweepChannelSetting.CreateForVPulse(this.Context, InstrumentalSetting.SecureSmu(this.Context, this.Unit), this.stepping, this.pulseTiming
                , this.function as SmuPrimaryVSweepChannelSetting, out this.function, out this.pulse);
        }
        
        private void SwitchToIPulse()
        {
            SmuIvPrimarySweepChannelSetting.CreateForIPulse(this.Context, InstrumentalSetting.SecureSmu(this.Context, this.Unit), this.stepping, this.pulseTiming
                , this.function as SmuPrimaryISweepChannelSetting, out this.function, out this.pulse);
        }
        
        #endregion

        #region Intrinsic functions

        /// <summary>
        /// Used only by the constructor, so every branch passes a null template.
        /// </summary>
        private static void CreateFor(
            SmuOutputMode mode,
            ISetupContext context, Smu smu,
            ISmuSweepPredicate stepping, ISmuPulseTimingConformable pulseTiming,
            out SmuPrimarySweepChannelSetting function, out SmuPulseChannelSetting pulse)
        {
            switch (mode)
            {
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
                    throw new NotSupportedException(
                        "SmuOutputMode: " + mode.ToString());
            }
        }

        private static void CreateForVStaircase(
            ISetupContext context, Smu smu, ISmuSweepPredicate stepping,
            SmuPrimaryVSweepChannelSetting vSetting,
            out SmuPrimarySweepChannelSetting function, out SmuPulseChannelSetting pulse)
        {
            function = (vSetting == null) ?
                new SmuPrimaryVStaircaseSweepChannelSetting(context, smu, stepping) :
                new SmuPrimaryVStaircaseSweepChannelSetting(vSetting);

            // The staircase pulse setting is given only the context and SMU.
            pulse = new SmuPulseChannelSetting(context, smu);
        }

        private static void CreateForIStaircase(
            ISetupContext context, Smu smu, ISmuSweepPredicate stepping,
            SmuPrimaryISweepChannelSetting iSetting,
            out SmuPrimarySweepChannelSetting function, out SmuPulseChannelSetting pulse)
        {
            function = (iSetting == null) ?
                new SmuPrimaryIStaircaseSweepChannelSetting(context, smu, stepping) :
                new SmuPrimaryIStaircaseSweepChannelSetting(iSetting);

            pulse = new SmuPulseChannelSetting(context, smu);
        }

        private static void CreateForVPulse(
            ISetupContext context, Smu smu, ISmuSweepPredicate stepping, ISmuPulseTimingConformable pulseTiming,
            SmuPrimaryVSweepChannelSetting vSetting,
            out SmuPrimarySweepChannelSetting function, out SmuPulseChannelSetting pulse)
        {
            // The concrete pulse type is kept in a local because the pulse setting below needs it,
            // not just the base-typed out parameter.
            var f = (vSetting == null) ?
                new SmuPrimaryVPulseSweepChannelSetting(context, smu, stepping) :
                new SmuPrimaryVPulseSweepChannelSetting(vSetting);

            function = f;

            // Links the pulse setting to this exact function instance and the shared timing, so
            // the two are replaced as a pair.
            pulse = new SmuPulseChannelSetting(context, smu, f, pulseTiming);
        }

        private static void CreateForIPulse(
            ISetupContext context, Smu smu, ISmuSweepPredicate stepping, ISmuPulseTimingConformable pulseTiming,
            SmuPrimaryISweepChannelSetting iSetting,
            out SmuPrimarySweepChannelSetting function, out SmuPulseChannelSetting pulse)
        {
            // Current counterpart of CreateForVPulse, with the same local kept for linking the
            // pulse setting.
            var f = (iSetting == null) ?
                new SmuPrimaryIPulseSweepChannelSetting(context, smu, stepping) :
                new SmuPrimaryIPulseSweepChannelSetting(iSetting);

            function = f;

            pulse = new SmuPulseChannelSetting(context, smu, f, pulseTiming);
        }

        #endregion

        #endregion

        /// <summary>
        /// Delegated to the current function.
        /// </summary>
        public Channel GetChNumInfo()
        {
            return this.function.GetChNumInfo();
        }

        public void Recover()
        {
            this.function.Recover();
        }

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PrimarySweepChannelEntry> xfer)
        {
            // Nullified channels neither read nor write settings.
            if (this.Nullified) return;

            ISetReader reader = null;
            // The reader starts as null and is obtained from the transfer I/O under the entry's
            // string form; the sweep and pulse sections are then read through that one reader.
            xfer.IO.Get(xfer.Entry.ToString(), ref reader);
            this.function.Read(Xfer.Argue(reader, xfer.Entry.Sweep));

            switch (OutputMode)
            {
                case SmuOutputMode.VPulse:
                case SmuOutputMode.IPulse:
                    // The pulse section is read only in pulse modes, so stored pulse data is
                    // ignored while a staircase mode is active.
                    this.pulse.Read(Xfer.Argue(reader, xfer.Entry.Pulse));
                    break;
                default:
                    break;
            }
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PrimarySweepChannelEntry> xfer)
        {
            if (this.Nullified) return;

            ISetWriter writer = null;
            // Mirrors Read: one writer keyed by the entry's string form, with the sweep section
            // first and the pulse section only in pulse modes.
            xfer.IO.Get(xfer.Entry.ToString(), ref writer);
            this.function.Write(Xfer.Argue(writer, xfer.Entry.Sweep));

            switch (OutputMode)
            {
                case SmuOutputMode.VPulse:
                case SmuOutputMode.IPulse:
                    this.pulse.Write(Xfer.Argue(writer, xfer.Entry.Pulse));
                    break;
                default:
                    break;
            }
        }

        public bool TestStillness()
        {
            // A nullified channel always counts as still.
            if (Nullified)
                return true;

            var result = true;
            switch (OutputMode)
            {
                case SmuOutputMode.VPulse:
                case SmuOutputMode.IPulse:
                    // The pulse setting counts as still when collecting its updates into a
                    // throwaway list reports zero; for example, one pending pulse update in VPulse
                    // mode makes the result false whatever the function reports.
                    result &= this.pulse.CollectUpdates(new List<ICommandCache>()) == 0;
                    break;
                default:
                    break;
            }

            // The function's own stillness is asked only when the pulse check passed, because &&
            // short-circuits.
            return result && this.function.TestStillness();
        }

        public override bool IsHighVoltage
        {
            get
            {
                // Delegated, so the answer changes with the function object installed by the last
                // mode switch.
                return this.function.IsHighVoltage;
            }
        }
    }
}
