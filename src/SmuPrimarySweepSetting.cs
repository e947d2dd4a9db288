/*
 * Combines one SMU's sweep settings and forwards each query and collect to whichever part is
 * active. A staircase and a pulse common setting exist side by side, and Pulsed swaps which one is
 * common, carrying the mode across and replacing spot to match. When the channel reports IsNull,
 * spot stands in for the sweep in the Sweep property, in TestStillness and in CollectSetting.
 * Otherwise common and channel are used, in that order. The object passes itself to both common
 * settings as their surrogate, so a sweep mode change in either makes the channel conform.
 */
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;


namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public class SmuPrimarySweepSetting : InstrumentalSetting, ISmuPrimarySweepSetting
		, IRangePredicate<Sample<string, string>, double, double>, ISmuSweepPredicate, ISmuSweepModeSurrogate, ISweepSetting, ISweepTiming
	{
		/// <summary>
		/// Uses a descriptor from SmuDescriptor.CreateVirtual when no unit is given.
		/// </summary>
		public SmuPrimarySweepSetting(ISetupContext context, ISmuPulseTimingConformable
			 pulseTiming)
			: this(context, pulseTiming, SmuDescriptor.CreateVirtual())
		{
		}

		/// <summary>
		/// Throws for a null unit. The staircase setting is active at first, with a staircase spot
		/// and a channel in Voltage output mode.
		/// </summary>
		public SmuPrimarySweepSetting(ISetupContext context, ISmuPulseTimingConformable
			 pulseTiming, SmuDescriptor unit)
			: base(context)
		{
			SecureSmu(context, Typesafe.ThrowForNull<SmuDescriptor>(unit));
			this.staircase = new SmuPrimaryStaircaseSweepCommonSetting(context, this);
			this.pulse = new SmuPrimaryPulseSweepCommonSetting(context, this);
			this.common = staircase;
			this.spot = new SmuStaircaseSpotCommonSetting(context);
			this.channel = new SmuIvPrimarySweepChannelSetting(context, Typesafe.ThrowForNull<SmuDescriptor>(unit
				), SmuOutputMode.Voltage, this, pulseTiming);
		}

		/// <summary>
		/// The interface getters read under the sync lock, while the public getters below return
		/// the same fields directly.
		/// </summary>
		ISmuPrimarySweepCommonSetting ISmuPrimarySweepSetting.Common
		{
			get
			{
				lock (sync)
				{
					return this.common;
				}
			}
		}

		public SmuPrimarySweepCommonSetting Common
		{
			get
			{
				return common;
			}
		}

		ISmuChannelSetting<ISmuPrimarySweepChannelSetting> ISmuPrimarySweepSetting.Channel
		{
			get
			{
				lock (sync)
				{
					return channel;
				}
			}
		}

		public SmuIvPrimarySweepChannelSetting Channel
		{
			get
			{
				return channel;
			}
		}

		/// <summary>
		/// True when common is the pulse object itself. Setting assigns common the result of
		/// CopyModeFrom on the target variant, given the current common. It also replaces spot with
		/// a new one of the matching kind, even when the value is unchanged.
		/// </summary>
		public bool Pulsed
		{
			get
			{
				return object.ReferenceEquals(common, pulse);
			}

			set
			{
				if (value)
				{
					this.common = pulse.CopyModeFrom(this.common);
					this.spot = new SmuPulseSpotCommonSetting(Context);
				}
				else
				{
					this.common = staircase.CopyModeFrom(this.common);
					this.spot = new SmuStaircaseSpotCommonSetting(Context);
				}
			}
		}

		public ISmuPulseChannelTiming PulseChannelTiming
		{
			get
			{
				return channel.PulseTiming;
			}
		}

		public IQualifiedDouble HoldTime
		{
			get
			{
				// With no channel, the value from CreateDefaultHoldTime is returned instead of the
				// spot's hold time.
				return channel.IsNull ? CreateDefaultHoldTime() : Sweep.HoldTime;
			}
		}

		public SweepMode Mode
		{
			get
			{
				return Sweep.Mode;
			}
		}

		public int StepCount
		{
			get
			{
				return Sweep.StepCount;
			}
		}

		public SmuOutputMode outputMode
		{
			set
			{
				Sweep.outputMode = value;
			}
		}

		public Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel chNumInfo
		{
			set
			{
				Sweep.chNumInfo = value;
			}
		}

		public IIndexer Interlacing
		{
			get
			{
				return Sweep.Interlacing;
			}
		}

		public int InterlacedStepCount
		{
			get
			{
				return Sweep.InterlacedStepCount;
			}
		}

		public int TotalSampleCount
		{
			get
			{
				return Sweep.TotalSampleCount;
			}
		}

		public int SampleDivision
		{
			get
			{
				return Sweep.SampleDivision;
			}
		}

		public IIndexer Duplex
		{
			get
			{
				return Sweep.Duplex;
			}
		}

		public double Gain
		{
			get
			{
				return Sweep.Gain;
			}
		}

		public void ResetInterlacing()
		{
			common.ResetInterlacing();
		}

		ISweepSetting ISmuSweepPredicate.PredicateSweepSetting()
		{
			return Sweep;
		}

		/// <summary>
		/// The common settings call this back from SetMode.
		/// </summary>
		void ISmuSweepModeSurrogate.ActForSweepModeChange()
		{
			channel.ConformToSweepMode();
		}

		public bool Predicate(Sample<string, string> data, ref Range<double, double> range
			, ref Sample<PhysicalUnit, PhysicalUnit> unit)
		{
			return channel.Predicate(data, ref range, ref unit);
		}

		/// <summary>
		///   Tests Setting Stillness
		/// </summary>
		/// <returns>true when stillness</returns>
		public bool TestStillness()
		{
			// With a channel, both common and channel must be still; without one, spot alone
			// decides.
			return !channel.IsNull ? common.TestStillness() && channel.TestStillness() : spot.TestStillness();
		}

		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PrimarySweepEntry
			> xfer)
		{
			// Reads the section named by the entry, then common and channel from their own
			// sub-entries, in that order.
			ISetReader reader = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref reader);
			common.Read(reader.Argue(xfer.Entry.Common));
			channel.Read(reader.Argue(xfer.Entry.Channel));
		}

		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PrimarySweepEntry
			> xfer)
		{
			ISetWriter writer = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref writer);
			common.Write(writer.Argue(xfer.Entry.Common));
			channel.Write(writer.Argue(xfer.Entry.Channel));
		}

		override protected void ApplySetting()
		{
			base.ApplySetting();
			// The high voltage status is refreshed after the base apply.
			UpdateHighVoltageStatus();
		}

		protected override void CollectSetting(List<ICommandCache> commands)
		{
			// Without a channel only spot commands are collected. Otherwise common commands go
			// into the list before the channel's.
			if (channel.IsNull)
			{
				spot.Collect(commands);
			}
			else
			{
				common.Collect(commands);
				channel.Collect(commands);
			}
		}

		private ISweepSetting Sweep
		{
			get
			{
				// Returns common when a channel exists and spot otherwise; the forwarding
				// properties above all read through this.
				return !channel.IsNull ? ((ISweepSetting)common) : spot;
			}
		}

		private static IQualifiedDouble CreateDefaultHoldTime()
		{
			return Qualify(0.0, 1.0E-06);
		}

		public void Recover()
		{
			if (!channel.IsNull)
			{
				channel.Recover();
			}
		}

		public override void UpdateHighVoltageStatus()
		{
			// Does nothing when the channel IsNull. Otherwise reports the channel's port together
			// with its IsHighVoltage flag.
			if (!channel.IsNull)
			{
				base.UpdateHighVoltagePort(new ChannelUnitPort(channel.GetChNumInfo()), channel
					.IsHighVoltage);
			}
		}

		/// <summary>
		/// Both common variants live as long as this object, so switching Pulsed reuses them rather
		/// than creating new ones.
		/// </summary>
		private SmuPrimaryStaircaseSweepCommonSetting staircase;

		private SmuPrimaryPulseSweepCommonSetting pulse;

		/// <summary>
		/// Refers to either staircase or pulse.
		/// </summary>
		private SmuPrimarySweepCommonSetting common;

		private SmuSpotCommonSetting spot;

		private SmuIvPrimarySweepChannelSetting channel;
	}
}
