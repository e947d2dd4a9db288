/*
 * Returns the nominal value of the auto current range that covers the magnitude of a value. It
 * steps up one range when the first nominal is below that magnitude, and returns the magnitude
 * itself if the lookup throws.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public static class SmuIsRangeNominalValueFinder
	{
		public static double Find(SmuTraits traits, double value)
		{
			try
			{
				value = Math.Abs(value);
				var range = Typesafe.ThrowForNull(traits).GetIsRange(SmuIsRanging.IsAuto, value);
				// The retry adds this range's headroom above its nominal to the value to reach the
				// next range.
				if(range.NominalValue < value)
					range = traits.GetIsRange(SmuIsRanging.IsAuto, value + (range.AbsMaxValue - range.NominalValue));
				return range.NominalValue;
			}
			catch
			{
				return value;
			}
		}
	}
}
