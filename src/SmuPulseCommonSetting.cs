/*
 * Holds the shared settings of an SMU pulsed measurement (aperture time coefficient, pulse period,
 * hold time and measurement delay) and keeps them consistent with each other and with per-channel
 * pulse timings supplied through the predicate set by Associate. The interface setters lock sync,
 * store a clipped and rounded value, then run conform steps that shrink the aperture time or
 * delay, or grow the period, so the aperture window fits inside the first pulse peak and the
 * period. Stored values live directly in the buffers of command caches, which CollectSetting
 * appends after refreshing the acquisition trigger delay. Read and Write move aperture time,
 * period and delay to and from a settings store, and the timing getters feed a direct-sampling
 * helper built over this object.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Agilent.B1500.Transport;

	using DataModels = Agilent.B1500.DataModels;
	using ServiceInterface = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
	using Instrumentation = Agilent.B1500.Instrumentation.Models.TelbeTo;
	using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

	/// <summary>
	/// Common setting of SMU pulsed measurement.
	/// </summary>
	public class SmuPulseCommonSetting : InstrumentalSetting,
		ServiceInterface.ISmuPulseCommonSetting,
		ISmuPulseTimingConformable,
		ISmuDirectSamplingTiming, ISmuMeasurementCommonSetting
	{
		/// <summary>
		/// Fixed start of the direct-sampling window, reported by SamplingOrigin with the
		/// measurement delay resolution.
		/// </summary>
		private const double periodicDelay = 0.00011;

		private SmuPulseTimingTraits.PeriodTraits periodTraits = SmuPulseTimingTraits.VirtualSmu.Period;
		private SmuPulseTimingTraits.MeasurementDelayTraits measurementDelayTraits = SmuPulseTimingTraits.VirtualSmu.MeasurementDelay;

		/// <summary>
		/// Each command cache below holds its own setting in its Buffer, and SetChNumInfo points
		/// all of them at one channel.
		/// </summary>
		private Command<SourWaitStatOn> watSourceStatOn = new Command<SourWaitStatOn>();
		private Command<SourWaitAutoOff> watSourceAutoOff = new Command<SourWaitAutoOff>();
		private Command<SourWaitOffs> watSource = new Command<SourWaitOffs>();

		private Command<SensWaitStatOn> watMonitorStatOn = new Command<SensWaitStatOn>();
		private Command<SensWaitAutoOff> watMonitorAutoOff = new Command<SensWaitAutoOff>();
		private Command<SensWaitOffs> watMonitor = new Command<SensWaitOffs>();

		private StartValuePostSweepOutput postSweepOutput = new StartValuePostSweepOutput();

		private Command<SensVoltNplcAutoOff> aitHsAutoOff = new Command<SensVoltNplcAutoOff>();
		private Command<SensVoltAper> aitHsMan = new Command<SensVoltAper>();
		/// <summary>
		/// Integration time object whose Coeff is the aperture time setting; ToSeconds converts it
		/// to seconds using the line frequency given at construction.
		/// </summary>
		private IntegTimeHsManual itHsManual;

		private Command<ArmTranDel> atdHoldTime = new Command<ArmTranDel>();

		private Command<TrigTranDel> ttdDelayTime = new Command<TrigTranDel>();
		private Command<TrigTranTim> tttPeriod = new Command<TrigTranTim>();
		private Command<TrigTranSourAint> ttsa = new Command<TrigTranSourAint>();

		private Command<ArmAcqDel> aadHoldTime = new Command<ArmAcqDel>();

		private Command<TrigAcqDel> tadDelayTime = new Command<TrigAcqDel>();
		private Command<TrigAcqTim> tatPeriod = new Command<TrigAcqTim>();
		private Command<TrigAcqSourAint> tasa = new Command<TrigAcqSourAint>();

		/// <summary>
		/// Supplies per-channel pulse timings; defaults to an empty list, so peak-based limits stay
		/// at double.MaxValue until Associate is called.
		/// </summary>
		private ChannelTimingPredicate channelTiming = PredicateNoChannelTiming;
		private ISmuDirectSamplingCommonOperator directSampling;
		/// <summary>
		/// Zero means automatic delay; any positive value is an explicit delay in seconds.
		/// </summary>
		private double measureDelay;

		/// <summary>
		/// Creates a data object of SMU PULSEd measurement setting.
		/// </summary>
		/// <param name="context">Target instrument context.</param>
		public SmuPulseCommonSetting(Instrumentation.Primitives.ISetupContext context)
			: base(context)
		{
			// Must be created before ApertureTimeSetting is assigned, because that setter writes
			// into itHsManual.
			itHsManual = new IntegTimeHsManual(Context.Cuio.LineFrequency);
			ApertureTimeSetting = 1;
			PeriodSetting = 0.005;
			MeasurementDelaySetting = 0;
			// Built last and handed this object, so it can query the timing getters once the
			// defaults above are in place.
			directSampling = new SmuDirectSamplingCommonSetting(context, this);
		}

		/// <summary>
		/// Provides accessor for the common property of measurement aperture time here.
		/// </summary>
		DataModels.IQualifiedDouble ServiceInterface.ISmuMonitorCommonSetting.ApertureTime
		{
			// Reports the integer coefficient (1 to 40000), not seconds.
			get { lock (sync) return GetApertureTime(); }
			set { lock (sync) SetApertureTime(value.ThrowForNull()); }
		}

		DataModels.IQualifiedDouble[] ServiceInterface.ISmuMonitorCommonSetting.ApertureTimes
		{
			get { lock (sync) return GetApertureTimes(); }
		}

		DataModels.IQualifiedDouble ServiceInterface.ISmuMonitorCommonSetting.ActualApertureDelay
		{
			get { lock (sync) return GetActualApertureDelay(); }
		}

		DataModels.IQualifiedDouble ServiceInterface.ISmuMonitorCommonSetting.ApertureDelay
		{
			get { lock (sync) return GetApertureDelay(); }
			set { lock (sync) SetApertureDelay(value.ThrowForNull()); }
		}

		DataModels.IQualifiedDouble[] ServiceInterface.ISmuMonitorCommonSetting.ApertureDelays
		{
			get { lock (sync) return GetApertureDelays(); }
		}

		ServiceInterface.ISmuDirectSamplingCommonSetting ServiceInterface.ISmuMonitorCommonSetting.DirectSampling
		{
			get { return directSampling; }
		}

		/// <summary>
		/// Provides general pulse period.
		/// </summary>
		DataModels.IQualifiedDouble ServiceInterface.ISmuPulseCommonSetting.PulsePeriod
		{
			get { lock (sync) return GetPulsePeriod(); }
			set { lock (sync) SetPulsePeriod(value.ThrowForNull()); }
		}

		/// <summary>
		/// Gets the typical pulse periods of the instrument.
		/// </summary>
		DataModels.IQualifiedDouble[] ServiceInterface.ISmuPulseCommonSetting.PulsePeriods
		{
			// Copies the trait's typical values, so callers can't change the shared collection
			// through the array.
			get { lock (sync) return periodTraits.TypicalValues.ToArray(); }
		}

		public DataModels.IQualifiedDouble HoldTime
		{
			get { return GetHoldTime(); }
			set { SetHoldTime(value.ThrowForNull()); }
		}

		/// <summary>
		/// true to abort.
		/// In B2900A channel-integer pulse SMU, no auto sweep aborting exists.
		/// </summary>
		public bool AutoSweepAborting
		{
			// Always false; the setter ignores its value.
			get { return false; }
			set { }
		}

		/// <summary>
		/// Provides inevitable time interval.
		/// </summary>
		public double Interval { get { return GetPulsePeriod().Value; } }

		ISmuDirectSamplingCommonOperator ISmuMeasurementCommonSetting.DirectSampling
		{
			get { return directSampling; }
		}

		DataModels.IQualifiedDouble ISmuDirectSamplingTiming.SamplingOrigin
		{
			// The sampling window starts at the fixed periodicDelay and ends at the current period
			// (SamplingEnd below).
			get { return Qualify(periodicDelay, measurementDelayTraits.Resolution); }
		}

		DataModels.IQualifiedDouble ISmuDirectSamplingTiming.SamplingEnd
		{
			get { return Qualify(PredicateActualPeriod(), periodTraits.Resolution); }
		}

		DataModels.IQualifiedDouble ISmuDirectSamplingTiming.ApertureEnd
		{
			get { return GetActualApertureEnd(); }
		}

		DataModels.IQualifiedDouble ISmuDirectSamplingTiming.FirstPeakStart
		{
			get { return GetFirstPeakStart(); }
		}

		DataModels.IQualifiedDouble ISmuDirectSamplingTiming.LastPeakEnd
		{
			get { return GetLastPeakEnd(); }
		}

		public void SetChNumInfo(Channel value)
		{
			// Chained assignment gives all sixteen command buffers the same channel.
			watSourceStatOn.Buffer.Channel = watSourceAutoOff.Buffer.Channel = watSource.Buffer.Channel
				= watMonitorStatOn.Buffer.Channel = watMonitorAutoOff.Buffer.Channel = watMonitor.Buffer.Channel
				= aitHsAutoOff.Buffer.Channel = aitHsMan.Buffer.Channel
				= atdHoldTime.Buffer.Channel
				= ttdDelayTime.Buffer.Channel = tttPeriod.Buffer.Channel = ttsa.Buffer.Channel
				= aadHoldTime.Buffer.Channel
				= tadDelayTime.Buffer.Channel = tatPeriod.Buffer.Channel = tasa.Buffer.Channel
				= value;
		}

		/// <summary>
		/// Determines if all command caches are latest state without any issuance.
		/// </summary>
		/// <returns>True if latest state.</returns>
		public bool TestStillness()
		{
			// Only the six wait commands and the two aperture commands are checked here; the arm
			// and trigger commands are not part of this test.
			return watSourceStatOn.Cached && watSourceAutoOff.Cached && watSource.Cached
				&& watMonitorStatOn.Cached && watMonitorAutoOff.Cached && watMonitor.Cached
				&& aitHsAutoOff.Cached
				&& aitHsMan.Cached;
		}

		/// <summary>
		/// Allocate source SMU timing information to the cache of measurement timing options here.
		/// </summary>
		public SmuPulseCommonSetting Associate(ChannelTimingPredicate channelTiming)
		{
			// A null predicate is replaced with the empty one, so later loops never call through
			// null; returns this for chaining.
			this.channelTiming = channelTiming == null ? PredicateNoChannelTiming : channelTiming;
			return this;
		}

		void ISmuPulseTimingConformable.ConformToConstraints()
		{
			// Period is raised to the channels' minimum first, so the aperture time is then fitted
			// to the final period and after that to the first peak end.
			ConformPeriodToMinPeriod();
			ConformApertureTimeToPeriod();
			ConformApertureTimeToFirstPeakEnd();
		}

		public void PresetAdcSetting()
		{
			Context.HsAdcSetting = itHsManual;
		}

		public void PresetMonitorChannels(Channel[] channels)
		{
			bool tst = channels.ThrowForNull().Length == 0;
		}

		public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.PulseCommonEntry> xfer)
		{
			ISetReader repo = null;
			// A missing section leaves all current settings untouched.
			xfer.IO.Get(xfer.Entry.ToString(), ref repo);
			if (repo == null)
				return;

			IElementReader<DataModels.IQualifiedDouble> measureTimeReader = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.MeasurementTime.ToString(), ref measureTimeReader);
			// Order matters: each setter runs conform steps, so the period read next may shrink
			// the aperture time, and the delay read last is capped by both.
			SetApertureTime(measureTimeReader.Read(new QualifiedDoubleValueParser()));

			IElementReader<DataModels.IQualifiedDouble> pulsePeriodReader = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.PulsePeriod.ToString(), ref pulsePeriodReader);
			SetPulsePeriod(pulsePeriodReader.Read(new QualifiedDoubleValueParser()));

			IElementReader<DataModels.IQualifiedDouble> measurementDelayReader = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.MeasurementDelay.ToString(), ref measurementDelayReader);
			// The delay element is optional; when absent the trait's automatic delay is applied.
			SetApertureDelay(measurementDelayReader == null
				? measurementDelayTraits.CreateAutoMeasurementDelay()
				: measurementDelayReader.Read(new QualifiedDoubleValueParser()));
		}

		public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.PulseCommonEntry> xfer)
		{
			ISetWriter repo = null;
			xfer.IO.Get(xfer.Entry.ToString(), ref repo);

			IElementWriter<DataModels.IQualifiedDouble> measureTimeWriter = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.MeasurementTime.ToString(), ref measureTimeWriter);
			measureTimeWriter.Write(new QualifiedDoubleValueTextizer(), GetApertureTime());

			IElementWriter<DataModels.IQualifiedDouble> pulsePeriodWriter = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.PulsePeriod.ToString(), ref pulsePeriodWriter);
			pulsePeriodWriter.Write(new QualifiedDoubleValueTextizer(), GetPulsePeriod());

			IElementWriter<DataModels.IQualifiedDouble> measurementDelayWriter = null;
			repo.Get<DataModels.IQualifiedDouble>(xfer.Entry.MeasurementDelay.ToString(), ref measurementDelayWriter);
			// In automatic mode this writes the trait's auto value, not the delay derived from the
			// peak timing.
			measurementDelayWriter.Write(new QualifiedDoubleValueTextizer(), GetApertureDelay());
		}

		protected override void CollectSetting(List<ICommandCache> commands)
		{
			// Recomputed on every collect because, in automatic mode, the delay depends on channel
			// timings that may have changed since the last setter ran.
			tadDelayTime.Buffer.Delay = GetActualApertureDelay().Value;
			// Commands are appended in this fixed order: wait, aperture, transient arm/trigger,
			// then acquisition arm/trigger.
			commands.Add(watSourceStatOn);
			commands.Add(watSourceAutoOff);
			commands.Add(watSource);
			commands.Add(watMonitorStatOn);
			commands.Add(watMonitorAutoOff);
			commands.Add(watMonitor);
			commands.Add(aitHsAutoOff);
			commands.Add(aitHsMan);
			commands.Add(atdHoldTime);
			commands.Add(ttdDelayTime);
			commands.Add(tttPeriod);
			commands.Add(ttsa);
			commands.Add(aadHoldTime);
			commands.Add(tadDelayTime);
			commands.Add(tatPeriod);
			commands.Add(tasa);
		}

		private double ApertureTimeSettingInSeconds { get { return itHsManual.ToSeconds(); } }
		private int ApertureTimeSetting
		{
			get { return itHsManual.Coeff; }
			// Keeps the aperture command's time in seconds in step with the coefficient.
			set { itHsManual.Coeff = value; aitHsMan.Buffer.Time = itHsManual.ToSeconds(); }
		}
		private double HoldTimeSetting
		{
			get { return atdHoldTime.Buffer.Delay; }
			// Hold time is mirrored into both the transient and acquisition arm delays.
			set { atdHoldTime.Buffer.Delay = value; aadHoldTime.Buffer.Delay = value; }
		}
		private double MeasurementDelaySetting
		{
			get { return measureDelay; }
			set { measureDelay = value; }
		}
		private double PeriodSetting
		{
			get { return tttPeriod.Buffer.Period; }
			// Period is mirrored into both the transient and acquisition trigger timers.
			set { tttPeriod.Buffer.Period = value; tatPeriod.Buffer.Period = value; }
		}

		private DataModels.IQualifiedDouble GetApertureTime()
		{
			return Qualify(ApertureTimeSetting, 1);
		}

		private void SetApertureTime(DataModels.IQualifiedDouble value)
		{
			SetApertureTimeInRange(value.Value);
			ConformApertureTimeToFirstPeakEnd();
			ConformPeriodToApertureTime();
			ConformMeasurementDelayToApertureTime();
		}

		/// <summary>
		/// Explicit delay is used as is; in automatic mode the window is placed to end at the first
		/// peak end, e.g. peak end 0.003 s and aperture 0.001 s give 0.002 s.
		/// </summary>
		private DataModels.IQualifiedDouble GetActualApertureDelay()
		{
			if (MeasurementDelaySetting != 0)
				return Qualify(MeasurementDelaySetting, measurementDelayTraits.Resolution);
			return Qualify(
				PredicateFirstPeakEnd() - ApertureTimeSettingInSeconds,
				measurementDelayTraits.Resolution);
		}
		private DataModels.IQualifiedDouble GetActualApertureEnd()
		{
			if (MeasurementDelaySetting != 0)
				return Qualify(
					MeasurementDelaySetting + ApertureTimeSettingInSeconds,
					measurementDelayTraits.Resolution);
			return Qualify(
				PredicateFirstPeakEnd(),
				measurementDelayTraits.Resolution);
		}
		private DataModels.IQualifiedDouble GetFirstPeakStart()
		{
			// Start of the aperture window, computed the same way as GetActualApertureDelay.
			double mdly = MeasurementDelaySetting == 0
				? PredicateFirstPeakEnd() - ApertureTimeSettingInSeconds
				: MeasurementDelaySetting;
			double tmpos = PredicateFirstPeakStart();
			// Takes whichever is earlier, the aperture window start or the earliest channel peak
			// start, so the reported span covers both.
			return Qualify(Math.Min(mdly, tmpos), measurementDelayTraits.Resolution);
		}
		private DataModels.IQualifiedDouble GetLastPeakEnd()
		{
			double mdly = MeasurementDelaySetting == 0
				? PredicateFirstPeakEnd()
				: MeasurementDelaySetting + ApertureTimeSettingInSeconds;
			double tmpos = PredicateLastPeakEnd();
			// Takes the later of the aperture window end and the last channel peak end.
			return Qualify(Math.Max(mdly, tmpos), measurementDelayTraits.Resolution);
		}

		private DataModels.IQualifiedDouble GetApertureDelay()
		{
			if (MeasurementDelaySetting != 0)
				return Qualify(MeasurementDelaySetting, measurementDelayTraits.Resolution);
			return measurementDelayTraits.CreateAutoMeasurementDelay();
		}

		private void SetApertureDelay(DataModels.IQualifiedDouble value)
		{
			SetMeasurementDelayInRange(value.Value);
			ConformMeasurementDelayToApertureTime();
		}

		private DataModels.IQualifiedDouble[] GetApertureDelays()
		{
			// Reads the static typical list from the traits type rather than the per-instance
			// measurementDelayTraits field.
			return SmuPulseTimingTraits.MeasurementDelayTraits.Typicals.ToArray();
		}
		private DataModels.IQualifiedDouble GetHoldTime()
		{
			return Qualify(HoldTimeSetting, 1e-6);
		}

		private void SetHoldTime(DataModels.IQualifiedDouble value)
		{
			SetHoldTimeInRange(value.Value);
		}

		private DataModels.IQualifiedDouble GetPulsePeriod()
		{
			return Qualify(PeriodSetting, periodTraits.Resolution);
		}

		private void SetPulsePeriod(DataModels.IQualifiedDouble value)
		{
			SetPeriodInRange(value.Value);
			ConformPeriodToMinPeriod();
			ConformApertureTimeToPeriod();
			ConformMeasurementDelayToApertureTime();
		}

		private void SetMeasurementDelayInRange(double value)
		{
			// Zero or negative input selects automatic delay; otherwise clipped to 0..100000 s and
			// rounded to 1 µs.
			MeasurementDelaySetting = value == 0 || value < 0 ? 0 : Round(Clip(value, 0, 100000), 1e-6);
		}

		private void ConformMeasurementDelayToApertureTime()
		{
			// Don't need to care about negative value of mdly because in B1500 it means auto apperture delay.
			if (MeasurementDelaySetting == 0)
				return;

			// Latest explicit delay that still lets the aperture window end at the first peak end,
			// e.g. peak end 0.003 s, aperture 0.001 s and delay 0.005 s give 0.002 s; a cap of
			// zero or below turns into automatic delay through SetMeasurementDelayInRange.
			double actualDelayMax = Round(
				PredicateFirstPeakEnd() - ApertureTimeSettingInSeconds,
				measurementDelayTraits.Resolution);
			if (MeasurementDelaySetting > actualDelayMax)
				SetMeasurementDelayInRange(actualDelayMax);
		}

		private void SetApertureTimeInRange(double value)
		{
			// The cast truncates toward zero, so 2.9 becomes 2, and anything below 1 becomes 1.
			ApertureTimeSetting = Clip((int)value, 1, 40000);
		}

		private void ConformPeriodToApertureTime()
		{
			// Both sides are rounded to 1 µs so floating noise doesn't force a needless period
			// change.
			double actualApertureTime = Round(ApertureTimeSettingInSeconds, 1e-6);
			if (Round(PeriodSetting, 1e-6) >= actualApertureTime)
				return;
			// Raises the period to the aperture time; if clipping or rounding still leaves it
			// short, the next step adds one more microsecond.
			SetPeriodInRange(Round(actualApertureTime, 1e-6));

			if (Round(PeriodSetting, 1e-6) < actualApertureTime)
				SetPeriodInRange(Round(actualApertureTime + 1e-6, 1e-6));
		}

		private void ConformPeriodToMinPeriod()
		{
			// With no channel timings this is 0, so the period stays as set.
			double minPeriod = PredicateMinPeriod();
			if (PeriodSetting < minPeriod)
			{
				SetPeriodInRange(minPeriod);
			}
		}

		private void SetHoldTimeInRange(double value)
		{
			HoldTimeSetting = Round(Clip(value, 0, 100000), 1e-6);
		}

		private void SetPeriodInRange(double value)
		{
			// The lower bound of 0.005 s matches the constructor default, so the period never
			// drops below it.
			PeriodSetting
				= Round(Clip(value, 0.005, 100000), 1e-6);
		}

		private void ConformApertureTimeToPeriod()
		{
			double actualPeriod = Round(PeriodSetting, 1e-6);
			if (ApertureTimeSettingInSeconds > actualPeriod)
				SetApertureTimeInRange(Math.Floor(Math.Round(actualPeriod / 5e-5, 6)));
		}

		private void ConformApertureTimeToFirstPeakEnd()
		{
			double firstPeakEnd = PredicateFirstPeakEnd();
			// With no channel timings firstPeakEnd is double.MaxValue and nothing changes.
			if (ApertureTimeSettingInSeconds > firstPeakEnd)
				SetApertureTimeInRange(Math.Floor(Math.Round(firstPeakEnd / 5e-5, 6)));
		}

		private double PredicateMinPeriod()
		{
			double minTimingPeriod = 0;
			// Asks with false and takes the largest per-channel limit; the list position is also
			// passed as the channel index to getMaxPeriod.
			var sources = channelTiming(false);
			for (int i = 0; i < sources.Count; ++i)
				minTimingPeriod = Math.Max(minTimingPeriod, getMaxPeriod(i, sources[i].MinPeriod.Value) );
			return minTimingPeriod;
		}

		private double PredicateFirstPeakEnd()
		{
			double result = double.MaxValue;
			// Returns double.MaxValue when no timings are returned.
			var sources = channelTiming(true);
			for (int i = 0; i < sources.Count; ++i)
				result = Math.Min(result, sources[i].PeakEnd.Value);
			return result;
		}

		/// <summary>
		/// Extracts the earliest peak start timing from the pulse timings of the enabled channels.
		/// </summary>
		/// <returns>Earliest peak start timing.</returns>
		private double PredicateFirstPeakStart()
		{
			double result = double.MaxValue;
			var channelTims = channelTiming(true);
			for (int idx = 0; idx < channelTims.Count; ++idx)
				if (channelTims[idx].PeakStart.Value != double.MaxValue)
					result = Math.Min(result, channelTims[idx].PeakStart.Value);
			return result;
		}

		private double PredicateLastPeakEnd()
		{
			double result = double.MinValue;
			var sources = channelTiming(true);
			for (int i = 0; i < sources.Count; ++i)
				if (sources[i].PeakEnd.Value != double.MaxValue)
					result = Math.Max(result, sources[i].PeakEnd.Value);
			return result;
		}

		private double PredicateActualPeriod()
		{
			return PeriodSetting;
		}

		private static DataModels.IQualifiedDouble[] GetApertureTimes()
		{
			// Typical coefficients, covering the same 1 to 40000 range that SetApertureTimeInRange
			// clips to.
			return new DataModels.IQualifiedDouble[]
			{
				new DataModels.FullScaleQualifiedDouble(1),
				new DataModels.FullScaleQualifiedDouble(10),
				new DataModels.FullScaleQualifiedDouble(50),
				new DataModels.FullScaleQualifiedDouble(100),
				new DataModels.FullScaleQualifiedDouble(500),
				new DataModels.FullScaleQualifiedDouble(1000),
				new DataModels.FullScaleQualifiedDouble(5000),
				new DataModels.FullScaleQualifiedDouble(10000),
				new DataModels.FullScaleQualifiedDouble(15000),
				new DataModels.FullScaleQualifiedDouble(20000),
				new DataModels.FullScaleQualifiedDouble(25000),
				new DataModels.FullScaleQualifiedDouble(30000),
				new DataModels.FullScaleQualifiedDouble(35000),
				new DataModels.FullScaleQualifiedDouble(40000),
			};
		}

		private static IList<ISmuPulseChannelTiming> PredicateNoChannelTiming(bool enabled)
		{
			return new List<ISmuPulseChannelTiming>();
		}

		private double getMaxPeriod(int iTargetCh, double minPeriod)
		{
			double maxPeriod = 0;
			double maxDuration = SmuPulseTimingTraits.VirtualSmu.Duration.MaxValue;
			// Picks the current or voltage duration limit for the channel, using its largest
			// absolute pulse source value and its compliance.
			if (PulseTimingCheckParams.Inst().GetIsCurrent(iTargetCh))
			{
				maxDuration = Math.Min(
				maxDuration,
				SmuPulseTimingTraits.VirtualSmu.Duration.GetMaxDurationForCurr(
				PulseTimingCheckParams.Inst().GetAbsMaxPulseSourceValue(iTargetCh),
				PulseTimingCheckParams.Inst().GetPulseComplianceValue(iTargetCh)
				)
				);
			}
			else
			{
				maxDuration = Math.Min(
				maxDuration,
				SmuPulseTimingTraits.VirtualSmu.Duration.GetMaxDurationForVolt(
				PulseTimingCheckParams.Inst().GetAbsMaxPulseSourceValue(iTargetCh),
				PulseTimingCheckParams.Inst().GetPulseComplianceValue(iTargetCh)
				)
				);
			}

			// A limited duration raises the required period to 40 times the channel minimum, e.g.
			// 0.005 s becomes 0.2 s; otherwise the minimum is kept.
			if (maxDuration != SmuPulseTimingTraits.VirtualSmu.Duration.MaxValue)
			{
				maxPeriod = minPeriod * 40;
			}
			else
			{
				maxPeriod = minPeriod;
			}
			return maxPeriod;
		}

		/// <summary>
		/// Called with true for the peak timing queries and with false for the minimum-period
		/// query.
		/// </summary>
		public delegate IList<ISmuPulseChannelTiming> ChannelTimingPredicate(bool enabled);
	}
}
