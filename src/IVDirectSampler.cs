/*
 * Two factories hand out a direct sampler for one source/measure unit. Each passes the unit
 * through Typesafe.ThrowForNull. A unit whose traits report no direct sampling gets a
 * NullSmuDirectSampler. Any other unit gets the IV or VI sampler, bound to the setup context.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public class SmuIVDirectSamplerFactory : ISmuDirectSamplerFactory
	{
		#region ISmuDirectSamplerFactory Members

		ISmuDirectSampler ISmuDirectSamplerFactory.Create(ISetupContext context, Smu unit)
		{
			if (Typesafe.ThrowForNull(unit).Traits.SupportingDirectSampling == false)
				return Typesafe.Cast<ISmuDirectSampler>(new NullSmuDirectSampler());

			return Typesafe.Cast<ISmuDirectSampler>(new SmuIVDirectSampler(context, unit));
		}

		#endregion
	}

	public class SmuVIDirectSamplerFactory : ISmuDirectSamplerFactory
	{
		#region ISmuDirectSamplerFactory Members

		ISmuDirectSampler ISmuDirectSamplerFactory.Create(ISetupContext context, Smu unit)
		{
			if (Typesafe.ThrowForNull(unit).Traits.SupportingDirectSampling == false)
				return Typesafe.Cast<ISmuDirectSampler>(new NullSmuDirectSampler());

			return Typesafe.Cast<ISmuDirectSampler>(new SmuVIDirectSampler(context, unit));
		}

		#endregion
	}
}
