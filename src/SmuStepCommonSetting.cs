/*
 * Keeps the shared timing of an SMU step measurement in a set of reusable command buffers: the
 * aperture coefficient, the step time and the hold time. The public and interface setters clip
 * each value to its range and then conform the other value. Raising the aperture can lengthen the
 * step time, and shortening the step time can lower the aperture coefficient, so that the aperture
 * fits inside a step. CollectSetting derives the sampling-trigger delay as step time minus
 * aperture seconds, then lists all sixteen commands in a fixed order. SetChNumInfo gives every
 * command the same channel, and Read and Write move the aperture coefficient and step time to and
 * from a settings store.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
	using System;
	using System.Collections.Generic;

	using Agilent.B1500.DataModels;
	using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
	using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using Agilent.B1500.Transport;

	using Intrinsics = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
	using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
	using Primitives = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

	using SmuPulseTimingTraits = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SmuPulseTimingTraits;
	using Channel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel;
	using SensVoltNplcAuto = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensVoltNplcAuto;
	using SensWaitAuto = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensWaitAuto;
	using SensWaitStat = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensWaitStat;
	using SourWaitAuto = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourWaitAuto;
	using SourWaitStat = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourWaitStat;
	using TrigAcqSour = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqSour;
	using TrigTranSour = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranSour;

	using ArmAcqDel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqDel;
	using ArmTranDel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranDel;
	using SensVoltAper = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensVoltAper;
	using SensVoltNplcAutoOff = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensVoltNplcAutoOff;
	using SensWaitAutoOff = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensWaitAutoOff;
	using SensWaitOffs = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensWaitOffs;
	using SensWaitStatOn = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SensWaitStatOn;
	using SourWaitAutoOff = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourWaitAutoOff;
	using SourWaitOffs = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourWaitOffs;
	using SourWaitStatOn = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourWaitStatOn;
	using TrigAcqDel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqDel;
	using TrigAcqSourAint = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqSourAint;
	using TrigAcqTim = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqTim;
	using TrigTranDel = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranDel;
	using TrigTranSourAint = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranSourAint;
	using TrigTranTim = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranTim;

	/// <summary>
	/// Most values pass through the private Setting properties, which write the same value into the
	/// paired measurement-trigger and sampling-trigger buffers.
	/// </summary>
	public class SmuStepCommonSetting : InstrumentalSetting, ISmuStepCommonSetting {
		/// <summary>
		/// Its Resolution is used only to quantize the sampling step delay computed in
		/// CollectSetting.
		/// </summary>
		private readonly
		SmuPulseTimingTraits.MeasurementDelayTraits measurementDelayTraits =
		SmuPulseTimingTraits.VirtualSmu.MeasurementDelay;

		#region Reusable commands

		/// <summary>
		/// The six wait commands below only ever receive a channel, in SetChNumInfo; this class
		/// sets none of their other buffer values.
		/// </summary>
		private readonly
		Command<SourWaitStatOn> watSourceStatOn =
		new Command<SourWaitStatOn>();

		private readonly
		Command<SourWaitAutoOff> watSourceAutoOff =
		new Command<SourWaitAutoOff>();

		private readonly
		Command<SourWaitOffs> watSource =
		new Command<SourWaitOffs>();

		private readonly
		Command<SensWaitStatOn> watMonitorStatOn =
		new Command<SensWaitStatOn>();

		private readonly
		Command<SensWaitAutoOff> watMonitorAutoOff =
		new Command<SensWaitAutoOff>();

		private readonly
		Command<SensWaitOffs> watMonitor =
		new Command<SensWaitOffs>();

		// Post-sweep output
		private readonly
		Intrinsics.StartValuePostSweepOutput postSweepOutput =
		new Intrinsics.StartValuePostSweepOutput();

		/// <summary>
		/// aitHsMan.Buffer.Time is kept equal to the aperture in seconds by the ApertureTimeSetting
		/// setter.
		/// </summary>
		private readonly
		Command<SensVoltNplcAutoOff> aitHsAutoOff =
		new Command<SensVoltNplcAutoOff>();

		private readonly
		Command<SensVoltAper> aitHsMan =
		new Command<SensVoltAper>();

		/// <summary>
		/// Holds the aperture coefficient, and its ToSeconds gives the aperture in seconds used for
		/// step-time conforming and the sampling delay.
		/// </summary>
		private readonly
		Intrinsics.IntegTimeHsManual itHsManual;

		// Hold time / Measurement trigger
		private readonly Command<ArmTranDel> atdHoldTime = new Command<ArmTranDel>();
		// Step delay / Measurement trigger
		private readonly Command<TrigTranDel> ttdDelayTime = new Command<TrigTranDel>();
		// Step time (Steps for a trigger)
		private readonly Command<TrigTranTim> tttPeriod = new Command<TrigTranTim>();
		// Step source
		private readonly Command<TrigTranSourAint> ttsa = new Command<TrigTranSourAint>();

		// Hold time / Sampling trigger
		private readonly Command<ArmAcqDel> aadHoldTime = new Command<ArmAcqDel>();
		// Step delay / Sampling trigger
		private readonly Command<TrigAcqDel> tadDelayTime = new Command<TrigAcqDel>();
		// Step time (Steps for a trigger)
		private readonly Command<TrigAcqTim> tatPeriod = new Command<TrigAcqTim>();
		// Step source
		private readonly Command<TrigAcqSourAint> tasa = new Command<TrigAcqSourAint>();
		#endregion

		/// <summary>
		/// Always the null-object instance set in the constructor; both DirectSampling interface
		/// views return it.
		/// </summary>
		private ISmuDirectSamplingCommonOperator directSampling;

		#region Constructors

		public SmuStepCommonSetting(Primitives.ISetupContext context) : base(context) {
			// Must come before the next line, because the ApertureTimeSetting setter dereferences
			// itHsManual.
			this.itHsManual = new Intrinsics.IntegTimeHsManual(Context.Cuio.LineFrequency);
			// Coefficient 1 is the lowest value SetApertureTimeInRange allows; the setter also
			// sets aitHsMan's time.
			this.ApertureTimeSetting = 1;

			// The measurement-trigger step delay stays 0 from here on, while the sampling delay is
			// recomputed in every CollectSetting call.
			this.ttdDelayTime.Buffer.Delay = this.tadDelayTime.Buffer.Delay = 0.0;

			// Assigned directly, skipping clipping and conforming; 5 ms is both the lower clip
			// bound of SetStepTimeInRange and the first entry of GetStepTimes.
			this.StepTimeSetting = 5.0E-03;

			this.directSampling = new NullSmuDirectSamplingCommonSetting();
		}
		#endregion
		#region ISmuMonitorCommonSetting

		/// <summary>
		/// The value is the integer aperture coefficient, not seconds; setting it clips to 1..40000
		/// and may raise the step time.
		/// </summary>
		Agilent.B1500.DataModels.IQualifiedDouble ISmuMonitorCommonSetting.ApertureTime {
			get { lock (sync) return GetApertureTime(); }
			set { lock (sync) SetApertureTime(value.ThrowForNull()); }
		}
		IQualifiedDouble [] ISmuMonitorCommonSetting.ApertureTimes {
			get { lock (sync) return GetApertureTimes(); }
		}

		/// <summary>
		/// Aperture delay is not supported: reads give NaN, writes are ignored and the list of
		/// choices is empty.
		/// </summary>
		IQualifiedDouble ISmuMonitorCommonSetting.ActualApertureDelay {
			get { lock (sync) return new FullScaleQualifiedDouble(double.NaN); }
		}
		IQualifiedDouble ISmuMonitorCommonSetting.ApertureDelay {
			get { lock (sync) return new FullScaleQualifiedDouble(double.NaN); }
			set {}
		}
		IQualifiedDouble [] ISmuMonitorCommonSetting.ApertureDelays {
			get { return new IQualifiedDouble[] {}; }
		}
		ISmuDirectSamplingCommonSetting ISmuMonitorCommonSetting.DirectSampling {
			get { return this.directSampling; }
		}
		#endregion
		#region ISmuStepCommonSetting

		/// <summary>
		/// Setting the step time clips it to 5 ms..100000 s and may lower the aperture coefficient
		/// so the aperture fits in one step.
		/// </summary>
		IQualifiedDouble ISmuStepCommonSetting.StepTime {
			get { lock (sync) return GetStepTime(); }
			set { lock (sync) SetStepTime(value.ThrowForNull()); }
		}
		IQualifiedDouble [] ISmuStepCommonSetting.StepTimes {
			get { lock (sync) return GetStepTimes(); }
		}

		/// <summary>
		/// Unlike the interface properties above, these accessors do not take the sync lock.
		/// </summary>
		public IQualifiedDouble HoldTime {
			get { return GetHoldTime(); }
			set { SetHoldTime(value.ThrowForNull()); }
		}
		#endregion
		#region ISampleMonitorSetting members

		/// <summary>
		/// Always reports false and ignores writes.
		/// </summary>
		public bool AutoSweepAborting { get { return false; } set {} }

		/// <summary>
		/// The sampling interval equals the step time in seconds.
		/// </summary>
		public double Interval { get { return GetStepTime().Value; } }
		#endregion
		#region ISmuMeasurementCommonSetting members

		ISmuDirectSamplingCommonOperator ISmuMeasurementCommonSetting.DirectSampling {
			get { return this.directSampling; }
		}

		/// <summary>
		/// Every command that CollectSetting adds carries this one channel.
		/// </summary>
		public void SetChNumInfo(Channel value) {
			this.watSourceStatOn.Buffer.Channel = this.watSourceAutoOff.Buffer.Channel = this.watSource.Buffer.Channel =
			this.watMonitorStatOn.Buffer.Channel = this.watMonitorAutoOff.Buffer.Channel = this.watMonitor.Buffer.Channel =
			this.aitHsAutoOff.Buffer.Channel = this.aitHsMan.Buffer.Channel = this.atdHoldTime.Buffer.Channel =
			this.ttdDelayTime.Buffer.Channel = this.tttPeriod.Buffer.Channel = this.ttsa.Buffer.Channel =
			this.aadHoldTime.Buffer.Channel = this.tadDelayTime.Buffer.Channel = this.tatPeriod.Buffer.Channel =
			this.tasa.Buffer.Channel = value;
		}

		/// <summary>
		/// True only when all eight wait and integration commands report Cached; the eight trigger
		/// commands are not checked.
		/// </summary>
		public bool TestStillness() {
			return
			this.watSourceStatOn.Cached && this.watSourceAutoOff.Cached && this.watSource.Cached &&
			this.watMonitorStatOn.Cached && this.watMonitorAutoOff.Cached && this.watMonitor.Cached &&
			this.aitHsAutoOff.Cached && this.aitHsMan.Cached;
		}

		/// <summary>
		/// Hands the context this object's manual high-speed integration setting, the one that
		/// holds the aperture coefficient.
		/// </summary>
		public void PresetAdcSetting() {
			this.Context.HsAdcSetting = this.itHsManual;
		}

		public void PresetMonitorChannels(Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel [] channels) {
			var items = channels.ThrowForNull().Length;
		}
		#endregion
		#region IXferSupport members

		/// <summary>
		/// Reads the aperture coefficient first and the step time second. SetStepTime can lower the
		/// aperture that SetApertureTime just raised the step for, so when the two stored values
		/// conflict, the stored step time wins.
		/// </summary>
		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.StepCommonEntry> xfer) {
			ISetReader source = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref source);

			// When the section is missing, the current settings stay unchanged.
			if(source == null)
				return;

			IElementReader<IQualifiedDouble> apertureTimeReader = null;
			source.Get<IQualifiedDouble>(xfer.Entry.MeasurementTime.ToString(), ref apertureTimeReader);
			SetApertureTime(apertureTimeReader.Read(new QualifiedDoubleValueParser()));

			IElementReader<IQualifiedDouble> stepTimeReader = null;
			source.Get<IQualifiedDouble>(xfer.Entry.StepTime.ToString(), ref stepTimeReader);
			SetStepTime(stepTimeReader.Read(new QualifiedDoubleValueParser()));
		}

		/// <summary>
		/// Writes the aperture coefficient under the MeasurementTime key and the step time in
		/// seconds under the StepTime key, the same pairing that Read expects.
		/// </summary>
		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.StepCommonEntry> xfer) {
			ISetWriter dest = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref dest);

			IElementWriter<IQualifiedDouble> mtWriter = null;
			dest.Get<IQualifiedDouble>(xfer.Entry.MeasurementTime.ToString(), ref mtWriter);
			mtWriter.Write(new QualifiedDoubleValueTextizer(), GetApertureTime());

			IElementWriter<IQualifiedDouble> stWriter = null;
			dest.Get<IQualifiedDouble>(xfer.Entry.StepTime.ToString(), ref stWriter);
			stWriter.Write(new QualifiedDoubleValueTextizer(), GetStepTime());
		}
		#endregion

		protected override void CollectSetting(List<ICommandCache> commands) {
			// Example: with a 5 ms step and a 2 ms aperture, the sampling delay is 3 ms, so delay
			// plus aperture equals the step time.
			this.tadDelayTime.Buffer.Delay = InstrumentalSetting.Qualify(this.tatPeriod.Buffer.Period - ApertureTimeSettingInSeconds, this.measurementDelayTraits.Resolution).Value;

			// All sixteen commands are added on every call, in this order: waits, integration,
			// then the measurement-trigger group and the sampling-trigger group.
			commands.Add(this.watSourceStatOn);
			commands.Add(this.watSourceAutoOff);
			commands.Add(this.watSource);
			commands.Add(this.watMonitorStatOn);
			commands.Add(this.watMonitorAutoOff);
			commands.Add(this.watMonitor);

			commands.Add(this.aitHsAutoOff);
			commands.Add(this.aitHsMan);

			commands.Add(this.atdHoldTime);
			commands.Add(this.ttdDelayTime);
			commands.Add(this.tttPeriod);
			commands.Add(this.ttsa);

			commands.Add(this.aadHoldTime);
			commands.Add(this.tadDelayTime);
			commands.Add(this.tatPeriod);
			commands.Add(this.tasa);
		}

		#region Measurment parameter (Aperture time, Measurement time)

		/// <summary>
		/// Gets measurement aperture time in seconds.
		/// </summary>
		private double ApertureTimeSettingInSeconds { get { return this.itHsManual.ToSeconds(); } }

		/// <summary>
		/// Gets/Sets measurement aperture time coefficient.
		/// </summary>
		private int ApertureTimeSetting {
			get { return this.itHsManual.Coeff; }
			// Updates the coefficient first so that ToSeconds on the next line reflects the new
			// value.
			set {
				this.itHsManual.Coeff = value;
				this.aitHsMan.Buffer.Time = this.itHsManual.ToSeconds();
			}
		}

		/// <summary>
		/// Gets/Sets measurement Hold time in seconds.
		/// </summary>
		private double HoldTimeSetting {
			get { return this.atdHoldTime.Buffer.Delay; }
			// Hold time is shared by the measurement and sampling triggers.
			set { this.atdHoldTime.Buffer.Delay = this.aadHoldTime.Buffer.Delay = value; }
		}

		/// <summary>
		/// Gets/Sets measurement step time in seconds.
		/// </summary>
		private double StepTimeSetting {
			get { return this.tttPeriod.Buffer.Period; }
			// Step time is shared by the measurement and sampling triggers.
			set { this.tttPeriod.Buffer.Period = this.tatPeriod.Buffer.Period = value; }
		}

		private IQualifiedDouble GetApertureTime() {
			// Resolution 1 because the coefficient is an integer count.
			return InstrumentalSetting.Qualify(ApertureTimeSetting, 1);
		}

		private void SetApertureTime(IQualifiedDouble value) {
			SetApertureTimeInRange(value.Value);
			ConformStepTimeToApertureTime();
		}

		private IQualifiedDouble GetHoldTime() {
			return InstrumentalSetting.Qualify(HoldTimeSetting, 1.0E-06);
		}

		private void SetHoldTime(IQualifiedDouble value) {
			SetHoldTimeInRange(value.Value);
		}

		private IQualifiedDouble GetStepTime() {
			return InstrumentalSetting.Qualify(StepTimeSetting, 1.0E-06);
		}

		private void SetStepTime(IQualifiedDouble value) {
			SetStepTimeInRange(value.Value);
			ConformApertureTimeToStepTime();
		}

		private void SetApertureTimeInRange(double value) {
			// The cast truncates before clipping: for example, 2.9 becomes 2, and 0.5 becomes 0
			// and is then clipped up to 1.
			ApertureTimeSetting = InstrumentalSetting.Clip((int)value, 1, 40000);
		}

		private void ConformStepTimeToApertureTime() {
			// Example: an aperture of 0.0123456789 s gives a last of 0.012346 s, and a 5 ms step
			// is then raised to 0.012346 s.
			var last = InstrumentalSetting.Round(ApertureTimeSettingInSeconds + 0.0, 1.0E-06);

			if(InstrumentalSetting.Round(this.StepTimeSetting, 1.0E-06) >= last)
				return;

			// SetStepTimeInRange clips and rounds again, which can leave the step just below last.
			SetStepTimeInRange(InstrumentalSetting.Round(last, 1.0E-06));

			// If the step is still below the aperture after rounding, the step is set one
			// microsecond longer instead.
			if(InstrumentalSetting.Round(this.StepTimeSetting, 1.0E-06) < last) {
				SetStepTimeInRange(InstrumentalSetting.Round(last + 1.0E-06, 1.0E-06));
			}
		}

		private void SetHoldTimeInRange(double value) {
			// Example: a hold time of -3 s is clipped to 0; every stored hold time is rounded to 1
			// µs.
			HoldTimeSetting = InstrumentalSetting.Round(InstrumentalSetting.Clip(value, 0.0, 100000), 1.0E-06);
		}

		private void SetStepTimeInRange(double value) {
			// Example: a requested 1 ms step is raised to the 5 ms lower bound.
			StepTimeSetting = InstrumentalSetting.Round(InstrumentalSetting.Clip(value, 0.005, 100000), 1.0E-06);
		}

		private void ConformApertureTimeToStepTime() {
			var last = InstrumentalSetting.Round(this.StepTimeSetting - 0.0, 1.0E-06);

			// Only shortens the aperture, never lengthens it; an aperture already within the step
			// is left as it is.
			if(ApertureTimeSettingInSeconds > last) {
				// The coefficient is the step time divided by 50 µs, rounded down once the
				// division's rounding error is taken off, so the aperture fits inside the step. For
				// example, a 5 ms step gives a coefficient of 100, a 10.025 ms step 200. The result
				// is then clipped to the range 1..40000.
				SetApertureTimeInRange(Math.Floor(Math.Round(last / (5 * 1.0E-05), 6)));
			}
		}

		/// <summary>
		/// Preset coefficients run from 1 to 40000, the same bounds SetApertureTimeInRange clips
		/// to.
		/// </summary>
		private static IQualifiedDouble [] GetApertureTimes() {
			return new IQualifiedDouble [] {
				new FullScaleQualifiedDouble(1),
				new FullScaleQualifiedDouble(10),
				new FullScaleQualifiedDouble(50),
				new FullScaleQualifiedDouble(100),
				new FullScaleQualifiedDouble(500),
				new FullScaleQualifiedDouble(1000),
				new FullScaleQualifiedDouble(5000),
				new FullScaleQualifiedDouble(10000),
				new FullScaleQualifiedDouble(15000),
				new FullScaleQualifiedDouble(20000),
				new FullScaleQualifiedDouble(25000),
				new FullScaleQualifiedDouble(30000),
				new FullScaleQualifiedDouble(35000),
				new FullScaleQualifiedDouble(40000)
			};
		}

		/// <summary>
		/// Preset step times run from 5 ms to 5 s, within the 5 ms..100000 s clip range of
		/// SetStepTimeInRange.
		/// </summary>
		private static IQualifiedDouble [] GetStepTimes() {
			return new IQualifiedDouble [] {
				new FullScaleQualifiedDouble(5.0e-03),
				new FullScaleQualifiedDouble(10.0e-03),
				new FullScaleQualifiedDouble(20.0e-03),
				new FullScaleQualifiedDouble(50.0e-03),
				new FullScaleQualifiedDouble(100.0e-03),
				new FullScaleQualifiedDouble(200.0e-03),
				new FullScaleQualifiedDouble(500.0e-03),
				new FullScaleQualifiedDouble(1.0),
				new FullScaleQualifiedDouble(2.0),
				new FullScaleQualifiedDouble(5.0)
			};
		}
		#endregion
	}
}
