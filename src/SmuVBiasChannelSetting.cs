/*
 * Provides decoding for SMU channels that force a voltage bias, plus a direct sampler that reads
 * voltage and current pairs. One CreateDecoders overload decodes both measured current and
 * voltage. The other decodes only current and returns a generator that produces voltage data from
 * the forced source value and a range predicate supplied by subclasses. The sampler builds an
 * IEEE754 reader over the context's channel interfaces and rebuilds it whenever it is conformed to
 * another unit.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
	using System.Collections.Generic;
	using System.Linq;

	using Primitives = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

	using Channel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel;
	using SmuVsRanging = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SmuVsRanging;

	public abstract class SmuVBiasChannelSetting : SmuBiasChannelSetting {

		/// <summary>
		/// Subclasses supply the voltage-ranging rule that CreateVsDataGenerator passes to the
		/// generator.
		/// </summary>
		protected abstract SmuVsRanging CreateRangePredicate();

		/// <summary>
		/// Uses SmuIVDirectSamplerFactory for the direct sampler of the base channel setting.
		/// </summary>
		protected SmuVBiasChannelSetting(Primitives.ISetupContext context, Primitives.Smu smu)
		: base(context, smu, new SmuIVDirectSamplerFactory()) {}

		protected SmuVBiasChannelSetting(SmuVBiasChannelSetting x) : base(x) {}

		/// <summary>
		/// Current decoder first, then voltage, for the overload that measures both quantities.
		/// </summary>
		protected override Primitives.ChannelDataDecoder [] CreateDecoders(DataModels.DatumDescriptor vDatum, DataModels.DatumDescriptor iDatum) {
			return new Primitives.ChannelDataDecoder [] { CreateImDataDecoder(iDatum), CreateVmDataDecoder(vDatum) };
		}

		/// <summary>
		/// Voltage is not decoded here; it comes from the generated source data, so only the
		/// current decoder is returned.
		/// </summary>
		protected override Primitives.ChannelDataDecoder [] CreateDecoders(DataModels.DatumDescriptor vDatum, DataModels.DatumDescriptor iDatum, out Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator source) {
			source = CreateVsDataGenerator(vDatum);
			return new Primitives.ChannelDataDecoder [] { CreateImDataDecoder(iDatum) };
		}

		private Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator CreateVsDataGenerator(DataModels.DatumDescriptor vDatum) {
			// Calls CreateRangePredicate again for each generator it builds.
			return new Primitives.SmuVBiasDataGenerator(vDatum, this.Traits, CreateRangePredicate(), GetSource().Value);
		}
	}

	/// <summary>
	/// Its decoders run in voltage-then-current order, the reverse of the order in
	/// SmuVBiasChannelSetting's two-quantity CreateDecoders.
	/// </summary>
	public class SmuVIDirectSampler : SmuDirectSampler {
		private Primitives.DataFmtIEEE754Reader monitor;

		public SmuVIDirectSampler(Primitives.ISetupContext context, Primitives.Smu smu) : base(context, smu) {
			// The context's Cuios list is passed twice, as separate arrays, for both reader
			// arguments.
			this.monitor = new Primitives.DataFmtIEEE754Reader(context.ThrowForNull().Cuios.ToArray(), context.ThrowForNull().Cuios.ToArray(), CreateDataDecoders(smu.ThrowForNull()));
		}

		protected override Primitives.DataFmtIEEE754Reader Monitor { get { return this.monitor; } }

		protected override void ConformToUnit(Primitives.Smu unit) {
			base.ConformToUnit(unit);
			// Runs the base step first, then replaces the reader so that its decoders match the
			// new unit.
			this.monitor = new Primitives.DataFmtIEEE754Reader(this.cuios.ToArray(), this.cuios.ToArray(), CreateDataDecoders(unit));
		}

		/// <summary>
		/// The compliance-side reading goes to the voltage list and the force-side reading to the
		/// current list, each paired with the same time.
		/// </summary>
		protected override void Sample(DataModels.IQualifiedDouble time, DataModels.IQualifiedDouble complianceSide, DataModels.IQualifiedDouble forceSide, IList<Test.Methods.TracerTest.ServiceInterface.Sample<DataModels.IQualifiedDouble, DataModels.IQualifiedDouble>> voltage, IList<Test.Methods.TracerTest.ServiceInterface.Sample<DataModels.IQualifiedDouble, DataModels.IQualifiedDouble>> current) {
			voltage.Add(new ServiceInterface.Sample<DataModels.IQualifiedDouble,DataModels.IQualifiedDouble>(time, complianceSide));
			current.Add(new ServiceInterface.Sample<DataModels.IQualifiedDouble, DataModels.IQualifiedDouble>(time, forceSide));
		}

		private static Primitives.ChannelDataDecoder [] CreateDataDecoders(Primitives.Smu smu) {
			return new Primitives.ChannelDataDecoder[] { CreateVmDataDecoder(smu), CreateImDataDecoder(smu) };
		}
	}
}
