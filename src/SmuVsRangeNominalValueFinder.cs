using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public static class SmuVsRangeNominalValueFinder
	{
		/// <summary>
		/// Returns the nominal value of the subrange with a value equal to or greater than the given one.
		/// When no corresponding subrange is discovered then given one is returned.
		/// </summary>
		/// <param name="traits"> Used to lookup range depenencies. </param>
		/// <param name="value"> Unsigned expectation. </param>
		public static double Find(SmuTraits traits, double value)
		{
			try
			{
				value = Math.Abs(value);
				// The range is chosen for the absolute value, so polarity never affects the
				// result.
				SmuVsRange x = Typesafe.ThrowForNull(traits).GetVsRange(SmuVsRanging.VsAuto, value);
				// If the chosen range's nominal value is below the request, the next range is
				// tried by adding the range's headroom. For example, a nominal 20 V range with a
				// 21 V maximum, asked for 20.5 V, retries at 21.5 V.
				if (x.NominalValue < value)
				{ // Described as Nominal__V. Let it be.
					x = traits.GetVsRange(SmuVsRanging.VsAuto, value + (x.AbsMaxValue - x.NominalValue));
				}
				return x.NominalValue;
			} // try
			catch
			{
				// On any failure, including null traits, returns |value|, not the signed input.
				return value;
			} // catch
		} // Find()
	} // class
} // namespace
