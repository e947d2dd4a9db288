/*
 * Abstract base for a primary sweep setting whose mode, polarity, step count, interlacing and
 * duplex values live in subclasses behind abstract get/set methods; only the hold time is stored
 * here. The explicit interface members take the inherited sync lock and convert between
 * descriptors or qualified doubles and those typed values, while the public typed members call the
 * same methods without locking. Read and Write move the values through the transport set named by
 * the entry. Derived values such as interlaced step count, sample division and gain are computed
 * from the current mode, polarity and indexers on each call.
 */
using System;
using sci=System.Collections;
using sdi=System.Diagnostics;
using sgl=System.Collections.Generic;
using ag=Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using dm=Agilent.B1500.DataModels;
using prm=Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using ifs=Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using ivt=Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public abstract class SmuPrimarySweepCommonSetting : InstrumentalSetting, ivt.ISmuPrimarySweepCommonSetting, ISweepSetting, ISweepTiming
	{
		public delegate void TriggerCountChangedHandler(int count);

		/// <summary>
		/// Bounds 1 and 100 equal the first and last entries of GetInterlacingCounts.
		/// </summary>
		public class InterlacingCountTraits
		{
			public const int MinValue = 1;
			public const int MaxValue = 100;
		}

		private dm.IQualifiedDouble holdTime = CreateDefaultHoldTime();
		/// <summary>
		/// Translates between ag.SweepMode values and descriptors in both directions, and supplies
		/// the descriptor set returned by Modes.
		/// </summary>
		private readonly SweepModeDescriptorMap sweepModes = new SweepModeDescriptorMap();
		/// <summary>
		/// No-op handler attached in the constructor so the event is never null when
		/// NotifyTriggerCountChanged invokes it without a null check.
		/// </summary>
		private void Fallback(int count) {}

		public event TriggerCountChangedHandler TriggerCountChanged;

		protected SmuPrimarySweepCommonSetting(prm.ISetupContext context) : base(context)
		{
			this.TriggerCountChanged = new TriggerCountChangedHandler(this.Fallback);
		}

		protected void NotifyTriggerCountChanged(int count)
		{
			// Handlers run synchronously on the calling thread, after Fallback.
			this.TriggerCountChanged(count);
		}

		#region ISmuPrimarySweepCommonSetting メンバ

		dm.IQualifiedDouble ivt.ISmuPrimarySweepCommonSetting.HoldTime
		{
			get
			{
				lock (this.sync)
				{
					return this.GetHoldTime();
				}
			}
			set
			{
				lock (this.sync)
				{
					// A null value throws before SetHoldTime, so the stored hold time is left
					// unchanged.
					this.SetHoldTime(Typesafe.ThrowForNull(value));
				}
			}
		}
		/// <summary>
		/// Unlike the interface member, this read does not take the sync lock.
		/// </summary>
		public dm.IQualifiedDouble HoldTime
		{
			get { return this.GetHoldTime(); }
		}

		dm.IQualifiedDouble[] ivt.ISmuPrimarySweepCommonSetting.HoldTimes
		{
			get
			{
				lock (this.sync)
				{
					return GetHoldTimes();
				}
			}
		}

		dm.IDescriptor ivt.ISmuPrimarySweepCommonSetting.Mode
		{
			get
			{
				lock (this.sync)
				{
					return this.sweepModes.Map(this.GetMode());
				}
			}
			set
			{
				lock (this.sync)
				{
					// The descriptor is mapped back to a SweepMode before the subclass sees it.
					this.SetMode(this.sweepModes.Map(Typesafe.ThrowForNull(value)));
				}
			}
		}
		public ag.SweepMode Mode
		{
			get { return this.GetMode(); }
		}

		dm.IDescriptorSet ivt.ISmuPrimarySweepCommonSetting.Modes
		{
			get
			{
				lock (this.sync)
				{
					return this.sweepModes.Describe();
				}
			}
		}

		dm.IDescriptor ivt.ISmuPrimarySweepCommonSetting.Polarity
		{
			get
			{
				lock (this.sync)
				{
					// The descriptor name is the enum name upper-cased, so Bipolar becomes
					// "BIPOLAR".
					return new dm.Descriptor(this.GetPolarity().ToString().ToUpper());
				}
			}
			set
			{
				lock (this.sync)
				{
					// The current polarity seeds the ref argument that the parse writes into; the
					// result is then applied.
					var polarity = this.GetPolarity();
					Typesafe.ParseAsCaseInsensitiveEnum(Typesafe.ThrowForNull(value).Name, ref polarity);
					this.SetPolarity(polarity);
				}
			}
		}

		dm.IDescriptorSet ivt.ISmuPrimarySweepCommonSetting.Polarities
		{
			get
			{
				lock (this.sync)
				{
					return Typesafe.EnumerateEnumInUppercase(this.GetPolarity());
				}
			}
		}

		dm.IQualifiedDouble ivt.ISmuPrimarySweepCommonSetting.StepCount
		{
			get
			{
				lock (this.sync)
				{
					return new dm.IntegralQualifiedDouble(this.GetStepCount());
				}
			}
			set
			{
				lock (this.sync)
				{
					// The cast truncates toward zero, so a requested 10.9 sets 10 steps.
					this.SetStepCount((int)Typesafe.ThrowForNull(value).Value);
				}
			}
		}
		public int StepCount
		{
			get { return this.GetStepCount(); }
			set { this.SetStepCount(value); }
		}
		dm.IQualifiedDouble[] ivt.ISmuPrimarySweepCommonSetting.StepCounts
		{
			get
			{
				lock (this.sync)
				{
					return this.GetStepCounts();
				}
			}
		}
		/// <summary>
		/// Write-only: the value goes straight to the subclass and cannot be read back here.
		/// </summary>
		public ivt.SmuOutputMode outputMode
		{
			set { this.SetIVOutputMode(value); }
		}
		public ag.Channel chNumInfo
		{
			set { this.SetChNumInfo(value); }
		}

		dm.IQualifiedDouble ivt.ISmuPrimarySweepCommonSetting.InterlacingCount
		{
			get
			{
				lock (this.sync)
				{
					// Reports the count of the current interlacing indexer, not a separately
					// stored number.
					return new dm.IntegralQualifiedDouble(this.GetInterlacing().Count);
				}
			}
			set
			{
				lock (this.sync)
				{
					this.SetInterlacingCount((int)Typesafe.ThrowForNull(value).Value);
				}
			}
		}

		dm.IQualifiedDouble[] ivt.ISmuPrimarySweepCommonSetting.InterlacingCounts
		{
			get
			{
				lock (this.sync)
				{
					// Each allowed count is wrapped as an integral qualified double, in the same
					// order.
					var srcs = this.GetInterlacingCounts();
					var dsts = new dm.IQualifiedDouble[srcs.Length];
					for (int i = 0; i < srcs.Length; i++) dsts[i] = new dm.IntegralQualifiedDouble(srcs[i]);

					return dsts;
				}
			}
		}
		public IIndexer Interlacing
		{
			get { return this.GetInterlacing(); }
		}
		public int InterlacedStepCount
		{
			get { return this.GetInterlacedStepCount(); }
		}
		/// <summary>
		/// For example, 101 steps at interlacing index 0 in a double sweep gives 101 × 2 = 202
		/// samples.
		/// </summary>
		public int TotalSampleCount
		{
			get { return this.GetInterlacedStepCount() * this.GetSampleDivision(); }
		}
		public int SampleDivision
		{
			get { return this.GetSampleDivision(); }
		}
		public IIndexer Duplex
		{
			get { return this.GetDuplex(); }
		}
		public double Gain
		{
			get { return this.GetGain(); }
		}
		/// <summary>
		/// Copies only the sweep mode and returns this for chaining; a null source throws.
		/// </summary>
		public SmuPrimarySweepCommonSetting CopyModeFrom(SmuPrimarySweepCommonSetting x)
		{
			this.SetMode(Typesafe.ThrowForNull(x).GetMode());
			return this;
		}
		public bool TestStillness() {return this.TestSettingStillness();}
		public void ResetInterlacing() {this.RenewInterlacing();}
		#endregion

		#region 読み書き

		/// <summary>
		/// Reads mode, polarity, step count, interlacing count and hold time in that order. A
		/// missing polarity falls back to default(SweepPolarity), and a missing hold time keeps the
		/// current one; mode, step count and interlacing readers are used without a null check.
		/// </summary>
		public void Read(XferArgs<Agilent.B1500.Transport.ISetReader, IvTracerSettingXferEntry.PrimarySweepCommonEntry> xfer)
		{
			Transport.ISetReader g = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref g);

			Transport.IElementReader<ag.SweepMode> m = null;
			g.Get(xfer.Entry.Mode.ToString(), ref m);
			this.SetMode(m.Read(new SweepModeParser()));

			Transport.IElementReader<ivt.SweepPolarity> p = null;
			g.Get(xfer.Entry.Polarity.ToString(), ref p);
			this.SetPolarity(p == null ? default(ivt.SweepPolarity) : p.Read(new Transport.EnumParser<ivt.SweepPolarity>()));

			Transport.IElementReader<int> c = null;
			g.Get(xfer.Entry.NumberOfSteps.ToString(), ref c);
			this.SetStepCount(c.Read(new Transport.IntParser()));

			Transport.IElementReader<int> r = null;
			g.Get(xfer.Entry.Interlacing.ToString(), ref r);
			this.SetInterlacingCount(r.Read(new Transport.IntParser()));

			Transport.IElementReader<dm.IQualifiedDouble> h = null;
			g.Get(xfer.Entry.HoldTime.ToString(), ref h);
			if (h != null) this.SetHoldTime(h.Read(new QualifiedDoubleValueParser()));
		}

		/// <summary>
		/// Writes all five values, with interlacing taken as the current indexer's Count.
		/// </summary>
		public void Write(XferArgs<Agilent.B1500.Transport.ISetWriter, IvTracerSettingXferEntry.PrimarySweepCommonEntry> xfer)
		{
			Transport.ISetWriter ws = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref ws);

			Transport.IElementWriter<dm.IQualifiedDouble> e = null;
			ws.Get(xfer.Entry.HoldTime.ToString(), ref e);
			e.Write(new QualifiedDoubleValueTextizer(), this.GetHoldTime());

			Transport.IElementWriter<ag.SweepMode> sm = null;
			ws.Get(xfer.Entry.Mode.ToString(), ref sm);
			sm.Write(new SweepModeTextizer(), this.GetMode());

			Transport.IElementWriter<ivt.SweepPolarity> wp = null;
			ws.Get(xfer.Entry.Polarity.ToString(), ref wp);
			wp.Write(new Transport.EnumTextizer<ivt.SweepPolarity>(), this.GetPolarity());

			Transport.IElementWriter<int> wc = null;
			ws.Get(xfer.Entry.NumberOfSteps.ToString(), ref wc);
			wc.Write(new Transport.IntTextizer(), this.GetStepCount());

			Transport.IElementWriter<int> wr = null;
			ws.Get(xfer.Entry.Interlacing.ToString(), ref wr);
			wr.Write(new Transport.IntTextizer(), this.GetInterlacing().Count);
		}

		#endregion

		#region 抽象メソッド

		protected abstract bool TestSettingStillness();
		protected abstract ag.SweepMode GetMode();
		protected abstract void SetMode(ag.SweepMode value);
		protected abstract ivt.SweepPolarity GetPolarity();
		protected abstract void SetPolarity(ivt.SweepPolarity value);
		protected abstract int GetStepCount();
		protected abstract void SetStepCount(int value);
		protected abstract void SetIVOutputMode(ivt.SmuOutputMode value);
		protected abstract void SetChNumInfo(ag.Channel value);
		protected abstract IIndexer GetInterlacing();
		protected abstract void SetInterlacingCount(int value);
		protected abstract IIndexer GetDuplex();

		#endregion

		/// <summary>
		/// The current interlacing count is submitted again to SetInterlacingCount before the base
		/// class applies the setting.
		/// </summary>
		protected override void ApplySetting()
		{
			this.RenewInterlacing();
			base.ApplySetting();
		}

		/// <summary>
		/// Fixed list of allowed interlacing counts; a new array is returned on each call.
		/// </summary>
		protected int[] GetInterlacingCounts()
		{
			return new int[] {1, 2, 5, 10, 20, 50, 100};
		}

		protected int GetInterlacedStepCount()
		{
			var stepCount = this.GetStepCount();
			// With two or more steps, index 0 keeps the full count and any other index drops one,
			// so 11 steps at index 1 gives 10; 0 or 1 steps are returned unchanged.
			return stepCount >= 2 ? this.GetInterlacing().Index == 0 ? stepCount : stepCount - 1 : stepCount;
		}

		protected int GetSampleDivision()
		{
			var mode = this.GetMode();
			// Linear and log double sweeps give 2; every other mode gives 1.
			return mode is ag.LinearDoubleSweepMode || mode is ag.LogDoubleSweepMode ? 2 : 1;
		}

		protected double GetGain()
		{
			var polarity = this.GetPolarity();
			// Only bipolar sweeps can invert: on duplex index 1 the gain is -1, and on every other
			// index it is +1.
			if (polarity != ivt.SweepPolarity.Bipolar) return +1;

			var index = this.GetDuplex().Index;
			if (index == 1) return -1;

			return +1;
		}

		/// <summary>
		/// A count of 1 gets a NullIndexer; every other count, including 0 or a negative number,
		/// gets an AliasingIndexer.
		/// </summary>
		protected static IIndexer CreateIndexer(int count)
		{
			switch (count)
			{
			case 1: return new NullIndexer();
			default: return new AliasingIndexer(count);
			}
		}

		/// <summary>
		/// Bipolar sweeps get a two-position duplex, which supplies the index 1 that GetGain
		/// inverts on; other polarities get a NullIndexer.
		/// </summary>
		protected static IIndexer CreateDuplex(ivt.SweepPolarity polarity)
		{
			switch (polarity)
			{
			case ivt.SweepPolarity.Bipolar: return new AliasingIndexer(2);
			default: return new NullIndexer();
			}
		}
		#region private
		private dm.IQualifiedDouble GetHoldTime()
		{
			return this.holdTime;
		}
		private void SetHoldTime(dm.IQualifiedDouble value)
		{
			// The value passes through Clip with bounds 0 and 100000 and then through Qualify with
			// 1e-6, the same factor as the default.
			this.holdTime = Qualify(Clip(value.Value, 0, 100000), 1e-6);
		}
		/// <summary>
		/// Preset choices offered by HoldTimes, running from 0 to 655.35; a new array is built on
		/// each call.
		/// </summary>
		private static dm.IQualifiedDouble[] GetHoldTimes()
		{
			return new dm.IQualifiedDouble[]
			{
				new dm.FullScaleQualifiedDouble(0),
				new dm.FullScaleQualifiedDouble(0.0100),
				new dm.FullScaleQualifiedDouble(0.0200),
				new dm.FullScaleQualifiedDouble(0.0500),
				new dm.FullScaleQualifiedDouble(0.1000),
				new dm.FullScaleQualifiedDouble(0.2000),
				new dm.FullScaleQualifiedDouble(0.5000),
				new dm.FullScaleQualifiedDouble(1.0000),
				new dm.FullScaleQualifiedDouble(2.0000),
				new dm.FullScaleQualifiedDouble(5.0000),
				new dm.FullScaleQualifiedDouble(10.0000),
				new dm.FullScaleQualifiedDouble(20.0000),
				new dm.FullScaleQualifiedDouble(50.0000),
				new dm.FullScaleQualifiedDouble(100.0000),
				new dm.FullScaleQualifiedDouble(200.0000),
				new dm.FullScaleQualifiedDouble(500.0000),
				new dm.FullScaleQualifiedDouble(655.35)
			};
		}

		/// <summary>
		/// Preset step counts offered by StepCounts, from 1 to 1001; a new array is built on each
		/// call.
		/// </summary>
		private dm.IQualifiedDouble[] GetStepCounts()
		{
			return new dm.IQualifiedDouble[]
			{
				new dm.IntegralQualifiedDouble(1),
				new dm.IntegralQualifiedDouble(11),
				new dm.IntegralQualifiedDouble(21),
				new dm.IntegralQualifiedDouble(51),
				new dm.IntegralQualifiedDouble(101),
				new dm.IntegralQualifiedDouble(201),
				new dm.IntegralQualifiedDouble(501),
				new dm.IntegralQualifiedDouble(1001)
			};
		}

		private void RenewInterlacing()
		{
            // The subclass's current count is passed back into SetInterlacingCount.
            this.SetInterlacingCount(this.GetInterlacing().Count);
		}
		#endregion
		/// <summary>
		/// Initial hold time of 0, qualified with the same 1e-6 factor that SetHoldTime uses.
		/// </summary>
		private static dm.IQualifiedDouble CreateDefaultHoldTime() {return Qualify(0, 0.000001);}
	}
}
