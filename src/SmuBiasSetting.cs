/*
 * Keeps an ordered list of SMU bias channel settings and keeps the shared PulseTimingCheckParams
 * registry in step with it, so that constant-channel entry i holds the frame and slot of bias
 * channel i. Add, Insert, Swap and RemoveAt first change the list, then register, realign or
 * remove the matching entry. The explicit ISmuBiasSetting members take the sync lock, while their
 * public counterparts read the list without it. Read and Write pass per-channel settings through a
 * collection reader or writer. CollectSetting gathers each channel's commands, sends them to the
 * frame's cuio and then refreshes the high-voltage ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
    public class SmuBiasSetting : InstrumentalSetting, ISmuBiasSetting, IRangePredicate<Sample<string, string>, double, double> {
        /// <summary>
        /// The list position is the bias index, and the pulse-timing constant-channel entries are
        /// aligned to it.
        /// </summary>
        private List<SmuIvBiasChannelSetting> channels;
        private ISmuPulseTimingConformable pulseTiming;

        public SmuBiasSetting(ISetupContext context, ISmuPulseTimingConformable pulseTiming) :
            base(context) {
            this.channels = new List<SmuIvBiasChannelSetting>();
            // A null timing is replaced by NullSmuPulseTimingConformity, so every channel created
            // later receives a non-null timing object.
            this.pulseTiming = pulseTiming == null ? new NullSmuPulseTimingConformity() : pulseTiming;
        }

        #region ISmuBiasSetting member

        int ISmuBiasSetting.Count {
            get {
                lock (sync) return this.channels.Count;
            }
        }

        public int Count {
            get {
                return this.channels.Count;
            }
        }

        ISmuChannelSetting<ISmuBiasChannelSetting> ISmuBiasSetting.this[int index] {
            get {
                lock (sync) return this.channels[index];
            }
        }

        public SmuIvBiasChannelSetting this[int index] {
            get {
                return this.channels[index];
            }
        }

        /// <summary>
        /// Looks the unit up by name through Find; a null unit is rejected by ThrowForNull, and a
        /// unit that is not listed raises ArgumentException.
        /// </summary>
        ISmuChannelSetting<ISmuBiasChannelSetting> ISmuBiasSetting.this[IDescriptor unit] {
            get {
                lock (sync) {
                    var channel = Find(unit.ThrowForNull());

                    if (channel == null) throw new ArgumentException();

                    return channel;
                }
            }
        }

        public SmuIvBiasChannelSetting this[SmuDescriptor unit] {
            get {
                var channel = Find(unit.ThrowForNull());

                if (channel == null) throw new ArgumentException();

                return channel;
            }
        }

        /// <summary>
        /// Builds a new DescriptorSet under the lock on each call, so callers get a snapshot of the
        /// units in list order.
        /// </summary>
        IDescriptorSet ISmuBiasSetting.EnumerateUnits() {
            lock (sync) {
                var units = new DescriptorSet();

                for (int i = 0; i < this.channels.Count; i++) {
                    ISmuChannelUnitSetting channel = this.channels[i];
                    units.Add(channel.Unit);
                }

                return units;
            }
        }

        /// <summary>
        /// Orders by descending OutputOrder, for example OutputOrder 1, 3, 2 becomes 3, 2, 1;
        /// List.Sort is not stable, so channels with equal OutputOrder may change places.
        /// </summary>
        public void SortByReverseOutputOrder() {
            this.channels.Sort(CompareByReverseOutputOrder);
        }

        /// <summary>
        /// Matches with Equals on the descriptor, whereas Find matches by Name; returns -1 when no
        /// channel matches.
        /// </summary>
        public int IndexOf(SmuDescriptor unit) {
            for (int i = 0; i < this.channels.Count; i++) {
                ISmuChannelUnitSetting channel = this.channels[i];
                if (channel.Unit.Equals(unit)) return i;
            }

            return -1;
        }

        public void Clear() {
            // Each removal also takes the channel's entry out of the pulse-timing check.
            while (this.channels.Count > 0) RemoveAt(0);
        }

        public SmuIvBiasChannelSetting Add(SmuDescriptor unit, SmuOutputMode mode) {
            // Registers the frame index and slot number of the channel that SecureSmu returns for
            // the unit as a constant channel in the pulse-timing check.
            PulseTimingCheckParams.Inst().AddConstCh(SecureSmu(Context, unit).Channel.FrameIndex, SecureSmu(Context, unit).Channel.SlotNumber);

            if (Find(unit.ThrowForNull()) != null) throw new ArgumentException();

            var channel = new SmuIvBiasChannelSetting(Context, unit, mode, pulseTiming);

            this.channels.Add(channel);

            // Rewrites entry i with channels[i]'s frame and slot for every index, so after a third
            // channel is added, entries 0, 1 and 2 each match their channel; with one channel the
            // single entry already matches.
            if (channels.Count > 1) {
                for (int i = 0; i < channels.Count; i++) {
                    PulseTimingCheckParams.Inst().SwapConstCh(
                        i,
                        channels[i].GetChNumInfo().FrameIndex,
                        channels[i].GetChNumInfo().SlotNumber);
                }
            }

            return channel;
        }

        /// <summary>
        /// Puts the pulse-timing check entry of bias[i] at constant index i, so that after Insert and Swap each bias
        /// channel is checked against its own values.
        /// </summary>
        private void AlignPulseTimingChecks() {
            for (int i = 0; i < channels.Count; i++) {
                Channel ch = channels[i].GetChNumInfo();
                PulseTimingCheckParams.Inst().SwapConstCh(i, ch.FrameIndex, ch.SlotNumber);
            }
        }

        public SmuIvBiasChannelSetting Insert(int index, SmuDescriptor unit, SmuOutputMode mode) {
            // An index equal to Count is allowed and appends the channel at the end.
            if (index < 0 || index > this.channels.Count) throw new ArgumentOutOfRangeException();

            // As Add does, a unit already listed is refused and the channel is registered with the check.
            Channel registered = SecureSmu(Context, unit.ThrowForNull()).Channel;
            if (Find(unit) != null) throw new ArgumentException();
            PulseTimingCheckParams.Inst().AddConstCh(registered.FrameIndex, registered.SlotNumber);

            var channel = new SmuIvBiasChannelSetting(Context, unit.ThrowForNull(), mode, pulseTiming);

            this.channels.Insert(index, channel);
            // Insert shifts later channels up by one, so every entry is realigned rather than only
            // the new one.
            AlignPulseTimingChecks();

            return channel;
        }

        /// <summary>
        /// Both indices must lie in [0, Count).
        /// </summary>
        public void Swap(int aIndex, int bIndex) {
            if (Math.Min(aIndex, bIndex) < 0 ||
                Math.Max(aIndex, bIndex) >= this.channels.Count) throw new ArgumentOutOfRangeException();

            // Equal indices leave the order unchanged, so no realignment is needed.
            if (aIndex == bIndex) return;

            var aChannel = this.channels[aIndex];
            var bChannel = this.channels[bIndex];

            // Each RemoveAt is followed by an Insert, so the count stays the same and both indices
            // stay valid; [A,B,C] with Swap(0,2) becomes [C,B,C] and then [C,B,A].
            this.channels.RemoveAt(aIndex);
            this.channels.Insert(aIndex, bChannel);

            this.channels.RemoveAt(bIndex);
            this.channels.Insert(bIndex, aChannel);
            AlignPulseTimingChecks();
        }

        /// <summary>
        /// Returns the removed channel, and the pulse-timing entry at the same index is dropped, so
        /// the entries after it shift down with the list.
        /// </summary>
        public SmuIvBiasChannelSetting RemoveAt(int index) {
            if (index < 0 || index >= this.channels.Count) throw new ArgumentOutOfRangeException();

            var channel = this.channels[index];

            this.channels.RemoveAt(index);
            PulseTimingCheckParams.Inst().RemoveConstCh(index); // the check's entry at this index goes with the channel

            return channel;
        }

        /// <summary>
        /// Uses a non-short-circuit OR so every channel can narrow range and unit; each channel
        /// sees the ref values left by the one before. Returns false when the list is empty.
        /// </summary>
        public bool Predicate(Sample<string, string> data, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit) {
            bool result = false;

            for (int i = 0; i < this.channels.Count; i++)
                result |= this.channels[i].Predicate(data, ref range, ref unit);

            return result;
        }

        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.BiasEntry> xfer) {
            ICollectionReader arrReader = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref arrReader);

            // Reads only min(channel count, stored item count) entries, so extra stored items are
            // ignored and extra channels keep their values; no channels are created here.
            for (int i = 0, count = Math.Min(this.channels.Count, arrReader.ItemCount); i < count; i++) {
                ISetReader reader = null;

                arrReader.Get(i, ref reader);

                channels[i].Read(Xfer.Argue(reader, xfer.Entry.Channel));
            }
        }

        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.BiasEntry> xfer) {
            ICollectionWriter arrWriter = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref arrWriter);

            for (int i = 0, count = this.channels.Count; i < count; i++) {
                ISetWriter writer = null;

                arrWriter.Get(xfer.Entry.Channel.ToString(), ref writer);
                this.channels[i].Write(Xfer.Argue(writer, xfer.Entry.Channel));
            }
        }

        /// <summary>
        /// Only channels added after this call get the new timing; existing channels keep the
        /// object they were built with. Returns this so calls can be chained.
        /// </summary>
        public SmuBiasSetting Associate(ISmuPulseTimingConformable timing) {
            this.pulseTiming = (timing == null ? new NullSmuPulseTimingConformity() : timing);

            return this;
        }

        /// <summary>
        /// Returns false at the first channel that is not still, and true for an empty list.
        /// </summary>
        public bool TestStillness() {
            for (int i = 0; i < this.channels.Count; i++) {
                if (!this.channels[i].TestStillness())
                    return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// One buffer is reused and cleared for each channel; each cached command is written to the
        /// cuio indexed by its channel's frame index, and then the high-voltage status is
        /// refreshed.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands) {
            var buffer = new List<ICommandCache>();

            var cuios = Context.Cuios;

            for (int i = 0; i < this.channels.Count; i++) {
                buffer.Clear();
                this.channels[i].Collect(buffer);

                for (int j = 0; j < buffer.Count; j++) {
                    var command = buffer[j].Cache();
                    {
                        cuios[command.Channel.FrameIndex].Write(command);
                    }
                }
            }
            UpdateHighVoltageStatus();
        }

        /// <summary>
        /// Compares by Name, so two different descriptors with the same name count as the same unit
        /// for the duplicate checks in Add and Insert.
        /// </summary>
        private SmuIvBiasChannelSetting Find(IDescriptor unit) {
            var name = unit.Name;
            for (int i = 0; i < this.channels.Count; i++) {
                ISmuChannelUnitSetting channel = this.channels[i];
                if (channel.Unit.Name == name) return this.channels[i];
            }

            return null;
        }

        private static int CompareByReverseOutputOrder(SmuIvBiasChannelSetting x, SmuIvBiasChannelSetting y) {
            return y.OutputOrder - x.OutputOrder;
        }

        /// <summary>
        /// Covers only the channels present now; channels added later are not registered by this
        /// call.
        /// </summary>
        public void RegisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            for (int i = 0; i < channels.Count; i++) {
                channels[i].RegisterTriggerCountChangedCallbacks(common);
            }
        }

        public void UnregisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common) {
            for (int i = 0; i < channels.Count; i++) {
                channels[i].UnregisterTriggerCountChangedCallbacks(common);
            }
        }
        /// <summary>
        /// Updates one port per channel from that channel's frame and slot and its IsHighVoltage
        /// flag.
        /// </summary>
        public override void UpdateHighVoltageStatus() {
            for (int i = 0; i < channels.Count; i++) {
                UpdateHighVoltagePort(new ChannelUnitPort(channels[i].GetChNumInfo()), channels[i].IsHighVoltage);
            }
        }
    }
}
