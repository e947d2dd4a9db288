/*
 * Forces current on a bias channel and supplies the decoders its data are collected through, which
 * SmuCommonSetting flattens in order and then indexes by datum name.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
	using Primitives = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

	using SmuIsRanging = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SmuIsRanging;

	/// <summary>
	/// A current-forcing bias channel, the twin of SmuVBiasChannelSetting: the current is generated from the
	/// source value and the voltage is measured.
	/// </summary>
	public abstract class SmuIBiasChannelSetting : SmuBiasChannelSetting {

		protected abstract SmuIsRanging CreateRangePredicate();

		protected SmuIBiasChannelSetting(Primitives.ISetupContext context, Primitives.Smu smu)
		: base(context, smu, new SmuVIDirectSamplerFactory()) {}

		protected SmuIBiasChannelSetting(SmuIBiasChannelSetting x) : base(x) {}

		/// <summary>
		/// Both data are read back: measured voltage first, then measured current.
		/// </summary>
		protected override Primitives.ChannelDataDecoder [] CreateDecoders(DataModels.DatumDescriptor vDatum, DataModels.DatumDescriptor iDatum) {
			return new Primitives.ChannelDataDecoder [] { CreateVmDataDecoder(vDatum), CreateImDataDecoder(iDatum) };
		}

		protected override Primitives.ChannelDataDecoder [] CreateDecoders(DataModels.DatumDescriptor vDatum, DataModels.DatumDescriptor iDatum, out Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator source) {
			// The current comes from a generator built from the source value as it stands at this
			// call, so only the voltage is decoded.
			source = new Primitives.SmuIBiasDataGenerator(iDatum, this.Traits, CreateRangePredicate(), GetSource().Value);
			return new Primitives.ChannelDataDecoder [] { CreateVmDataDecoder(vDatum) };
		}
	}
}
