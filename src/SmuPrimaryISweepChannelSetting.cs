/*
 * Forces a current sweep on the primary channel. The range predicates widen an axis's limits to
 * what the channel can reach, and the decoders say which of its data are read back and which are
 * generated from the sweep.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    /// <summary>
    /// A current-forcing primary sweep channel: the current is generated from the sweep and the voltage is
    /// measured.
    /// </summary>
    public abstract class SmuPrimaryISweepChannelSetting : SmuPrimarySweepChannelSetting
    {
        public class Default
        {
            /// <summary>
            /// A zero pulse base, kept as a constant for derived settings.
            /// </summary>
            public const double PulseBase = 0.0;
        }

        protected SmuPrimaryISweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
            : base(context, smu, stepping, new SmuVIDirectSamplerFactory()) { }

        protected SmuPrimaryISweepChannelSetting(SmuPrimaryISweepChannelSetting x) : base(x) { }

        protected abstract double GetStartSetting();

        protected abstract double GetStopSetting();

        protected abstract double GetComplianceSetting();

        protected abstract SmuIsRanging CreateRangePredicate();

        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current axis follows the sweep: the range is looked up in the unit's traits for
            // AbsMax of start and stop, and MapSweep maps both ends with that range.
            double start = GetStartSetting(), stop = GetStopSetting();
            MapSweep(start, stop, SmuIsRangeNominalValueFinder.Find(this.Traits, AbsMax(start, stop)), ref minimum, ref maximum);
        }

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage is only measured, so its axis is mapped from the voltage range found for
            // the compliance value.
            Map(SmuVsRangeNominalValueFinder.Find(this.Traits, GetComplianceSetting()), ref minimum, ref maximum);
        }

        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum)
        {
            // Voltage comes before current. SmuCommonSetting.Series picks the reader's row by a
            // decoder's index, so this order is the rows' order.
            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum), CreateImDataDecoder(iDatum) };
        }

        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source)
        {
            // The swept current is generated, not read back.
            source = CreateSweepDataGenerator(iDatum);
            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum) };
        }
    }
}
