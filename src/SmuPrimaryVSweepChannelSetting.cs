/*
 * Forces a voltage sweep on the primary channel, mirroring the current-forcing sweep with voltage
 * and current swapped in the range predicates and decoders.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

    /// <summary>
    /// A voltage-forcing primary sweep channel: the voltage is generated from the sweep and the current is
    /// measured.
    /// </summary>
    public abstract class SmuPrimaryVSweepChannelSetting : SmuPrimarySweepChannelSetting
    {
        public class Default
        {
        }

        protected SmuPrimaryVSweepChannelSetting(ISetupContext context, Smu smu, ISmuSweepPredicate stepping)
            : base(context, smu, stepping, new SmuIVDirectSamplerFactory()) { }

        protected SmuPrimaryVSweepChannelSetting(SmuPrimaryVSweepChannelSetting x) : base(x) { }

        protected abstract double GetStartSetting();

        protected abstract double GetStopSetting();

        protected abstract double GetComplianceSetting();

        protected abstract SmuVsRanging CreateRangePredicate();

        public override void PredicateVRange(ref double minimum, ref double maximum)
        {
            // The voltage axis follows the sweep: its range is looked up in the traits for AbsMax
            // of start and stop, then MapSweep maps both ends with that range.
            double start = GetStartSetting(), stop = GetStopSetting();
            MapSweep(start, stop, SmuVsRangeNominalValueFinder.Find(this.Traits, AbsMax(start, stop)), ref minimum, ref maximum);
        }

        public override void PredicateIRange(ref double minimum, ref double maximum)
        {
            // The current is only measured, so its axis is mapped from the current range found for
            // the compliance value.
            Map(SmuIsRangeNominalValueFinder.Find(this.Traits, GetComplianceSetting()), ref minimum, ref maximum);
        }

        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum)
        {
            // Current is decoded before voltage, the reverse of the current-forcing sweep; the
            // reader's rows follow this order.
            return new ChannelDataDecoder[] { CreateImDataDecoder(iDatum), CreateVmDataDecoder(vDatum) };
        }

        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source)
        {
            // The swept voltage is generated rather than read back, leaving only the current to
            // decode.
            source = CreateSweepDataGenerator(vDatum);
            return new ChannelDataDecoder[] { CreateImDataDecoder(iDatum) };
        }
    }
}
