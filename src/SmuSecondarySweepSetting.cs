/*
 * Holds the secondary-sweep part of a tracer setup for one SMU channel. A composite setting joins
 * a common step state (count, index, counter, hold time) with a voltage channel setting, and it
 * chooses the measurement hold time each time the step advances or resets. It also sends read,
 * write, apply and command collection to both parts. The abstract voltage-sweep channel derives
 * its voltage range from the start and stop values. Pulsed and staircase subclasses each own four
 * bias settings (start, stop, step, zero) and record their pulse state in slot 1 of the shared
 * PulseTimingCheckParams instance.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using SmuTraits = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.SmuTraits;
using SmuPulseTimingTraits = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SmuPulseTimingTraits;
using ISetReader = Agilent.B1500.Transport.ISetReader;
using ISetWriter = Agilent.B1500.Transport.ISetWriter;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	/// <summary>
	/// Common and channel are built together, so the channel can see the common step settings.
	/// Sweep and measurement timing come from outside; StepNext and ResetStep write the measurement
	/// hold time.
	/// </summary>
	public class SmuSecondarySweepSetting: InstrumentalSetting, ISmuSecondarySweepSetting
	{
		private SmuSecondarySweepCommonSetting common;
		private SmuIvSecondarySweepChannelSetting channel;
		private ISweepTiming sweeping;
		private ISmuMeasurementTiming measuring;
		
		public SmuSecondarySweepSetting( ISetupContext context , ISmuPulseTimingConformable pulseTiming , ISweepTiming sweepTiming , ISmuMeasurementTiming measurementTiming )
		: this( context , pulseTiming , sweepTiming , measurementTiming , SmuDescriptor.CreateVirtual() )
		{
		}
		
		/// <summary>
		/// The channel is always created in voltage output mode. The common setting is built first
		/// because it is passed into the channel. A null unit, sweep timing or measurement timing
		/// throws before the object is usable.
		/// </summary>
		public SmuSecondarySweepSetting( ISetupContext context , ISmuPulseTimingConformable pulseTiming , ISweepTiming sweepTiming , ISmuMeasurementTiming measurementTiming , SmuDescriptor unit )
		: base( context )
		{
			this.common    = new SmuSecondarySweepCommonSetting( context );
			this.channel   = new SmuIvSecondarySweepChannelSetting( context , Typesafe.ThrowForNull( unit ) , SmuOutputMode.Voltage , this.common , pulseTiming );
			this.sweeping  = Typesafe.ThrowForNull( sweepTiming );
			this.measuring = Typesafe.ThrowForNull( measurementTiming );
		}
		
		#region ISmuSecondarySweepSetting Members

		/// <summary>
		/// Interface access takes the base sync lock; the public Common property below returns the
		/// same object without locking.
		/// </summary>
		ISmuSecondarySweepCommonSetting ISmuSecondarySweepSetting.Common
		{
			get { lock ( this.sync ) return this.Common; }
		}
		
		public SmuSecondarySweepCommonSetting Common
		{
			get { return this.common; }
		}

		ISmuChannelSetting< ISmuSecondarySweepChannelSetting > ISmuSecondarySweepSetting.Channel
		{
			get { lock ( this.sync ) return this.Channel; }
		}
		
		public SmuIvSecondarySweepChannelSetting Channel
		{
			get { return this.channel; }
		}

		/// <summary>
		/// A null channel is treated as a single step, so callers that loop over steps still run
		/// exactly once.
		/// </summary>
		public int StepCount
		{
			get { return ( this.channel.IsNull ) ? 1 : this.common.StepCount; }
		}
	
		/// <summary>
		/// With a null channel the index stays at 0, whatever the common setting holds.
		/// </summary>
		public int StepIndex
		{
			get { return ( this.channel.IsNull ) ? 0 : this.common.StepIndex; }
		}
	
		public int StepCounter
		{
			get { return ( this.channel.IsNull ) ? 0 : this.common.StepCounter; }
		}

		public ISmuPulseChannelTiming PulseChannelTiming
		{
			get { return this.channel.PulseTiming; }
		}

		/// <summary>
		/// Advances the common step and returns its tag; a null channel skips the common call and
		/// yields tag 0.
		/// </summary>
		public int StepNext()
		{
			int tag = ( this.channel.IsNull ) ? 0 : this.common.StepNext();
			
			// The larger hold time is used only when the tag is 0; otherwise the sweep hold time
			// is used. Example: sweep hold 0.1, common hold 0.5 gives 0.5 on tag 0 and 0.1 on any
			// other tag. Equal values pick the common hold, and a null channel always picks the
			// sweep hold.
			this.measuring.HoldTime = ( tag == 0 ) ? ( ( this.channel.IsNull ) || ( this.sweeping.HoldTime.Value > this.common.HoldTime.Value ) ) ? this.sweeping.HoldTime : this.common.HoldTime : this.sweeping.HoldTime;
			
			return tag;
		}

		/// <summary>
		/// Sets the hold time with the same larger-of rule as a tag-0 step, then resets the common
		/// step and returns its result. The channel null check is not applied to the reset call
		/// itself.
		/// </summary>
		public int ResetStep()
		{
			this.measuring.HoldTime = ( ( this.channel.IsNull ) || ( this.sweeping.HoldTime.Value > this.common.HoldTime.Value ) ) ? this.sweeping.HoldTime : this.common.HoldTime;
			
			return this.common.ResetStep();
		}

		public void ResetStepCounter()
		{
			this.common.ResetStepCounter();
		}

		public bool Predicate( Sample< string , string > data , ref Range< Double , Double > range , ref Sample< PhysicalUnit , PhysicalUnit > unit )
		{
			return this.channel.Predicate( data , ref range , ref unit );
		}

		public void Confine()
		{
			this.channel.Confine();
		}

		/// <summary>
		/// Both parts must be still. The common test runs first, and the channel test is skipped if
		/// it fails.
		/// </summary>
		public bool TestStillness()
		{
			return this.common.TestStillness() && this.channel.TestStillness();
		}

		/// <summary>
		/// Gets a sub-reader keyed by the entry's string form, then reads common before channel
		/// from it. Write below uses the same key and order, so the two must stay in step.
		/// </summary>
		public void Read( XferArgs< ISetReader , IvTracerSettingXferEntry.SecondarySweepEntry > xfer )
		{
			ISetReader reader = null;
			
			xfer.IO.Get( xfer.Entry.ToString() , ref reader );
			
			this.common.Read(  Xfer.Argue( reader , xfer.Entry.Common  ) );
			this.channel.Read( Xfer.Argue( reader , xfer.Entry.Channel ) );
		}
		
		public void Write( XferArgs< ISetWriter , IvTracerSettingXferEntry.SecondarySweepEntry > xfer )
		{
			ISetWriter writer = null;
			
			xfer.IO.Get( xfer.Entry.ToString() , ref writer );
			
			this.common.Write(  Xfer.Argue( writer , xfer.Entry.Common  ) );
			this.channel.Write( Xfer.Argue( writer , xfer.Entry.Channel ) );
		}

		#endregion

		#region InstrumentalSetting members
		
		/// <summary>
		/// Order matters: the base apply runs first, then the high-voltage port status is
		/// refreshed, then the channel is confined to its limits.
		/// </summary>
		protected override void ApplySetting()
		{
			base.ApplySetting();
			
			this.UpdateHighVoltageStatus();
			
			this.channel.Confine();
		}
		
		/// <summary>
		/// Commands are added common first, then channel, so the common step commands come before
		/// the channel's in the list.
		/// </summary>
		protected override void CollectSetting( List< ICommandCache > commands )
		{
			Common.Collect( commands );
			Channel.Collect( commands );
		}
		
		#endregion

		#region Unexposed members
		
		/// <summary>
		/// Passes the primary sweep's common setting to the channel, which registers for
		/// trigger-count changes. Each registration should be matched by the unregister call below.
		/// </summary>
		public void RegisterTriggerCountChangedCallbacks( SmuPrimarySweepCommonSetting common )
		{
			this.channel.RegisterTriggerCountChangedCallbacks( common );
		}
		
		public void UnregisterTriggerCountChangedCallbacks( SmuPrimarySweepCommonSetting common )
		{
			this.channel.UnregisterTriggerCountChangedCallbacks( common );
		}

		#endregion
		
		/// <summary>
		/// Skipped for a null channel. Otherwise the port for the channel's number is marked with
		/// the channel's high-voltage state.
		/// </summary>
		public override void UpdateHighVoltageStatus()
		{
			if( !this.channel.IsNull )
			{
				base.UpdateHighVoltagePort( new ChannelUnitPort( this.channel.GetChNumInfo() ) , this.channel.IsHighVoltage );
			}
		}
	}
	
	#region SmuSecondaryVSweepChannelSetting class
	
	/// <summary>
	/// Shared base for voltage sweeps. Subclasses supply the four voltage bias settings and the
	/// start and stop values; this class turns them into a voltage range and takes the current
	/// range from the zero setting.
	/// </summary>
	public abstract class SmuSecondaryVSweepChannelSetting: SmuSecondarySweepChannelSetting
	{
		protected abstract SmuVBiasChannelSetting VStart { get; }
		protected abstract SmuVBiasChannelSetting VStop  { get; }
		protected abstract SmuVBiasChannelSetting VStep  { get; }
		protected abstract SmuVBiasChannelSetting VZero  { get; }

		protected abstract Double GetStartSetting();
		protected abstract Double GetStopSetting();

		protected SmuSecondaryVSweepChannelSetting( ISetupContext context , Smu smu , IStepSetting stepping ): base( context , smu , stepping )
		{
		}

		protected SmuSecondaryVSweepChannelSetting( SmuSecondaryVSweepChannelSetting x ): base( x )
		{
		}

		/// <summary>
		/// If start and stop share a sign, or either is zero, the range runs from 0 to the signed
		/// nominal value found for the larger magnitude. Example: start 1, stop 3 maps 0 to the
		/// signed nominal for 3. If the signs differ, both ends use the nominal for the larger
		/// magnitude, signed by each end. Example: start -2, stop 5 maps minus to plus the nominal
		/// found for 5.
		/// </summary>
		public override void PredicateVRange( ref Double minimum , ref Double maximum )
		{
			Double start = GetStartSetting();
			Double stop = GetStopSetting();

			if( start * stop >= 0.0 )
			{
				Double eminent = AbsMax( start , stop );

				// The nominal value takes the sign of the larger end, so a negative-only sweep
				// maps toward a negative bound. If both ends are 0, the sign is 0 and so is the
				// value.
				Double value = Math.Sign( eminent ) * SmuVsRangeNominalValueFinder.Find( this.Traits , eminent );

				Map( +0.0 , value , ref minimum , ref maximum );
			}
			else
			{
				Double aminent = AbsMin( start , stop );
				Double eminent = AbsMax( start , stop );

				Double value = SmuVsRangeNominalValueFinder.Find( this.Traits , eminent );

				Map( Math.Sign( aminent ) * value  , Math.Sign( eminent ) * value , ref minimum , ref maximum );
			}
		}

		/// <summary>
		/// The current range is taken from the zero bias setting alone, not from start or stop.
		/// </summary>
		public override void PredicateIRange(ref double minimum, ref double maximum)
		{
			Zero.PredicateIRange(ref minimum, ref maximum);
		}

		/// <summary>
		/// These static accessors let a subclass copy constructor read the protected bias settings
		/// of another instance, possibly of a different subclass.
		/// </summary>
		protected static SmuVBiasChannelSetting GetVStart( SmuSecondaryVSweepChannelSetting x )
		{
			return x.VStart;
		}

		protected static SmuVBiasChannelSetting GetVStop( SmuSecondaryVSweepChannelSetting x )
		{
			return x.VStop;
		}

		protected static SmuVBiasChannelSetting GetVStep( SmuSecondaryVSweepChannelSetting x )
		{
			return x.VStep;
		}

		protected static SmuVBiasChannelSetting GetVZero( SmuSecondaryVSweepChannelSetting x )
		{
			return x.VZero;
		}
		
		protected static Double GetPowerCompliance( SmuSecondaryVSweepChannelSetting x )
		{
			return x.GetPowerCompliance().Value;
		}

	}
	
	#endregion
	
	#region SmuSecondaryVPulseSweepChannelSetting class

	/// <summary>
	/// Pulsed voltage sweep. Start, stop, step and zero are pulse bias settings that share one
	/// pulse base value. The pulse base is checked again whenever start or stop sets a pulse.
	/// </summary>
	public class SmuSecondaryVPulseSweepChannelSetting: SmuSecondaryVSweepChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting
	{
		private SmuVPulseBiasChannelSetting start;
		private SmuVPulseBiasChannelSetting stop;
		private SmuVPulseBiasChannelSetting step;
		private SmuVPulseBiasChannelSetting zero;
		private Double                      powerCompliance;
		
		public SmuSecondaryVPulseSweepChannelSetting( ISetupContext context , Smu smu , IStepSetting stepping ): base( context , smu , stepping )
		{
			this.start  = new SmuVPulseBiasChannelSetting( context , smu );
			this.stop   = new SmuVPulseBiasChannelSetting( context , smu );
			this.step   = new SmuVPulseBiasChannelSetting( context , smu );
			this.zero   = new SmuVPulseBiasChannelSetting( context , smu );
			this.powerCompliance = 0.0;
			
			// Only start and stop carry this handler, because they define the pulse peaks the base
			// is checked against.
			this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
			this.stop.PulseSet  += this.AdjustPulseBaseToPulsePeakPolarities;
			
			// Runs after the four settings exist, because it reads their source, compliance and
			// pulse base values.
			InitPulseTimingCheckParams( smu.Channel.FrameIndex, smu.Channel.SlotNumber );
		}	
		
		/// <summary>
		/// Copies each bias setting from the source instance, whatever its subclass, then records
		/// the pulse check values. Adopt runs last, after the new fields are in place.
		/// </summary>
		public SmuSecondaryVPulseSweepChannelSetting( SmuSecondaryVSweepChannelSetting x ): base( Typesafe.ThrowForNull( x ) )
		{
			this.start  = new SmuVPulseBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStart( x ) );
			this.stop   = new SmuVPulseBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStop( x ) );
			this.step   = new SmuVPulseBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStep( x ) );
			this.zero   = new SmuVPulseBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVZero( x ) );
			this.powerCompliance = 0.0;

			this.start.PulseSet += this.AdjustPulseBaseToPulsePeakPolarities;
			this.stop.PulseSet  += this.AdjustPulseBaseToPulsePeakPolarities;
			
			InitPulseTimingCheckParams( GetUnit( x ).Channel.FrameIndex, GetUnit( x ).Channel.SlotNumber );
			
			SmuSecondarySweepChannelSetting.Adopt( this , x );
		}
		
		/// <summary>
		/// Writes this channel's pulse flag, its voltage (not current) mode, start and stop
		/// voltages, zero compliance and step pulse base into slot 1 of the shared check
		/// parameters.
		/// </summary>
		private void InitPulseTimingCheckParams( int iFrame, int iSlot )
		{
			PulseTimingCheckParams.Inst().SetIsPulse( 1, iFrame, iSlot, true );
			PulseTimingCheckParams.Inst().SetIsCurrent( 1, false );
			PulseTimingCheckParams.Inst().SetStartValue( 1, start.Source.Value );
			PulseTimingCheckParams.Inst().SetStopValue( 1, stop.Source.Value );
			PulseTimingCheckParams.Inst().SetPulseComplianceValue( 1, zero.Compliance.Value );
			PulseTimingCheckParams.Inst().SetPulseBaseValue( 1, StepPulseBase.PulseBase.Value );
		}
	
		#region ISmuPulseBaseSetting members
		
		IQualifiedDouble ISmuPulseBaseSetting.PulseBase
		{
			get { return GetPulseBase(); }
			set { SetPulseBase( Typesafe.ThrowForNull( value ) ); }
		}

		IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
		{
			get { return GetPulseBases(); }
		}

		#endregion
		
		#region ISmuPulseOutputSetting events

		/// <summary>
		/// A subscriber is attached to both start and stop, so it may fire once for each when both
		/// set a pulse. Removal detaches it from both, in reverse order.
		/// </summary>
		public event EventHandler PulseSet
		{
			add    { this.start.PulseSet += value; this.stop.PulseSet += value; }
			remove { this.stop.PulseSet  -= value; this.start.PulseSet  -= value; }
		}

		#endregion

		#region ISmuPulseOutputSetting members
		
		SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
		{
			// The pulse timing limits are looked up from the start setting's compliance value.
			get { return this.Traits.GetPulseTimingForICompliance( this.start.Compliance.Value ).Value; }
		}

		#endregion

		#region SmuSecondarySweepChannelSetting members

		/// <summary>
		/// Each access wraps the base traits in a new pulsed traits object, so any range or value
		/// lookup in this class sees the pulsed limits.
		/// </summary>
		protected override SmuTraits Traits
		{
			get { return new PulsedSmuTraits( base.Traits ); }
		}

		protected override SmuBiasChannelSetting Start
		{
			get { return this.start; }
		}

		protected override SmuVBiasChannelSetting VStart
		{
			get { return this.start; }
		}

		protected override SmuBiasChannelSetting Stop
		{
			get { return this.stop; }
		}

		protected override SmuVBiasChannelSetting VStop
		{
			get { return this.stop; }
		}

		protected override SmuBiasChannelSetting Step
		{
			get { return this.step; }
		}

		protected override SmuVBiasChannelSetting VStep
		{
			get { return this.step; }
		}

		protected override SmuBiasChannelSetting Zero
		{
			get { return this.zero; }
		}

		protected override SmuVBiasChannelSetting VZero
		{
			get { return this.zero; }
		}

		#endregion

		#region SmuSecondarySweepChannelSetting private members

		/// <summary>
		/// Only the step setting is turned into commands, through StepOn.
		/// </summary>
		protected override void CollectSetting( List< ICommandCache > commands )
		{
			this.StepOn( this.step ).Collect( commands );
		}
		
		/// <summary>
		/// When the unit changes, all four bias settings are moved to it and the stored power
		/// compliance is set again through the same clipping path.
		/// </summary>
		protected override void ConformToUnit( Smu unit )
		{
			this.start.Assign(unit);
			this.stop.Assign(unit);
			this.step.Assign(unit);
			this.zero.Assign(unit);

			SetPowerComplianceInRange( this.powerCompliance );
		}

		protected override IQualifiedDouble CreateAutoRangingStep()
		{
			return Traits.CreateAutoRangingVsValue( +0.0 );
		}
		
		protected override IQualifiedDouble GetPowerCompliance()
		{
			return SetupIntrinsic.CreatePwrCmp( this.Unit , this.powerCompliance );
		}
		
		protected override void SetPowerCompliance( IQualifiedDouble value )
		{
			SetPowerComplianceInRange( value.Value );
		}

		protected override IQualifiedDouble[] GetPowerCompliances()
		{
			return null;
		}

		#endregion

		#region SmuSecondaryVPulseSweepChannelSetting members
		
		protected IQualifiedDouble GetPulseBase()
		{
			return this.StepPulseBase.PulseBase;
		}

		/// <summary>
		/// The value is forced to 0 when the zero-base condition holds; otherwise the given value
		/// is used as it is.
		/// </summary>
		protected void SetPulseBase( IQualifiedDouble value )
		{
			Double nominal = PredicateZeroPulseBaseCondition() ? 0.0d : value.Value;

			SetPulseBaseInRange( nominal );
		}

		/// <summary>
		/// When the zero-base condition holds, only a single zero value is offered; otherwise the
		/// traits' typical voltage pulse bases are listed.
		/// </summary>
		protected IQualifiedDouble[] GetPulseBases()
		{
			return PredicateZeroPulseBaseCondition() ? new IQualifiedDouble[] { Qualify( 0.0d , 0.0d ) } : Traits.GetTypicalVPulseBases();
		}

		#endregion
		
		#region SmuSecondaryVSweepChannelSetting members
		
		protected override Double GetStartSetting()
		{
			return this.start.Source.Value;
		}
		
		protected override Double GetStopSetting()
		{
			return this.stop.Source.Value;
		}
		
		#endregion
		
		private ISmuPulseBaseSetting StartPulseBase
		{
			get { return this.start; }
		}

		private ISmuPulseBaseSetting StopPulseBase
		{
			get { return this.stop; }
		}

		private ISmuPulseBaseSetting StepPulseBase
		{
			get { return this.step; }
		}
		
		private ISmuPulseBaseSetting ZeroPulseBase
		{
			get { return this.zero; }
		}
		
		/// <summary>
		/// The step setting leads: its base is set and its source is conformed to the sweep range
		/// first. Its resulting base is then copied to stop, start and zero, so all four match. The
		/// value is also recorded in check slot 1.
		/// </summary>
		private void SetPulseBaseInRange( Double value )
		{
			PulseTimingCheckParams.Inst().SetPulseBaseValue( 1, value );
			
			StepPulseBase.PulseBase = Qualify( value , StepPulseBase.PulseBase.Resolution );
			
			ConformStepSourceToSweepRange();

			StopPulseBase.PulseBase = StepPulseBase.PulseBase;

			StartPulseBase.PulseBase = StepPulseBase.PulseBase;
			
			ZeroPulseBase.PulseBase = StepPulseBase.PulseBase;
		}
		
		private void SetPowerComplianceInRange( Double value )
		{
			this.powerCompliance = Clip( Math.Abs( value ) , 0.0 , 0.0 );
		}

		private void AdjustPulseBaseToPulsePeakPolarities()
		{
			if( PredicateZeroPulseBaseCondition() )
			{
				SetPulseBaseInRange( 0.0d );
			}
		}
		
		/// <summary>
		/// Event adapter so the parameterless check can be used as a PulseSet handler.
		/// </summary>
		private void AdjustPulseBaseToPulsePeakPolarities( object sender , EventArgs args )
		{
			this.AdjustPulseBaseToPulsePeakPolarities();
		}

		private bool PredicateZeroPulseBaseCondition()
		{	
			return false;
		}
		
		/// <summary>
		/// Only the start and stop levels decide whether the channel counts as high voltage.
		/// </summary>
		public override bool IsHighVoltage
		{
			get{ return this.start.IsHighVoltage || this.stop.IsHighVoltage; }
		}
	}
	
	#endregion

	#region SmuSecondaryVStaircaseSweepChannelSetting class
	
	/// <summary>
	/// Staircase voltage sweep with four step bias settings. It differs from the pulsed variant by
	/// having no pulse base handling, by clearing the pulse flag in slot 1, and by listing the
	/// typical power compliances from the traits.
	/// </summary>
	public class SmuSecondaryVStaircaseSweepChannelSetting: SmuSecondaryVSweepChannelSetting
	{
		private SmuVStepBiasChannelSetting start;
		private SmuVStepBiasChannelSetting stop;
		private SmuVStepBiasChannelSetting step;
		private SmuVStepBiasChannelSetting zero;
		private Double                     powerCompliance;
		
		public SmuSecondaryVStaircaseSweepChannelSetting( ISetupContext context , Smu smu , IStepSetting stepping ): base( context , smu , stepping )
		{
			this.start  = new SmuVStepBiasChannelSetting( context , smu );
			this.stop   = new SmuVStepBiasChannelSetting( context , smu );
			this.step   = new SmuVStepBiasChannelSetting( context , smu );
			this.zero   = new SmuVStepBiasChannelSetting( context , smu );
			this.powerCompliance = 0.0;

			PulseTimingCheckParams.Inst().SetIsPulse( 1, smu.Channel.FrameIndex, smu.Channel.SlotNumber, false );
		}	
		
		/// <summary>
		/// Copies the four bias settings from any voltage sweep subclass, marks slot 1 as
		/// non-pulsed for the source unit's frame and slot, then adopts the remaining shared state.
		/// </summary>
		public SmuSecondaryVStaircaseSweepChannelSetting( SmuSecondaryVSweepChannelSetting x ): base( Typesafe.ThrowForNull( x ) )
		{
			this.start  = new SmuVStepBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStart( x ) );
			this.stop   = new SmuVStepBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStop( x ) );
			this.step   = new SmuVStepBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVStep( x ) );
			this.zero   = new SmuVStepBiasChannelSetting( SmuSecondaryVSweepChannelSetting.GetVZero( x ) );
			this.powerCompliance = 0.0;

			PulseTimingCheckParams.Inst().SetIsPulse( 1, GetUnit( x ).Channel.FrameIndex, GetUnit( x ).Channel.SlotNumber, false );

			SmuSecondarySweepChannelSetting.Adopt( this , x );
		}
		
		#region SmuSecondarySweepChannelSetting members
		
		protected override SmuBiasChannelSetting Start
		{
			get { return this.start; }
		}

		protected override SmuVBiasChannelSetting VStart
		{
			get { return this.start; }
		}

		protected override SmuBiasChannelSetting Stop
		{
			get { return this.stop; }
		}

		protected override SmuVBiasChannelSetting VStop
		{
			get { return this.stop; }
		}

		protected override SmuBiasChannelSetting Step
		{
			get { return this.step; }
		}

		protected override SmuVBiasChannelSetting VStep
		{
			get { return this.step; }
		}

		protected override SmuBiasChannelSetting Zero
		{
			get { return this.zero; }
		}

		protected override SmuVBiasChannelSetting VZero
		{
			get { return this.zero; }
		}

		#endregion

		#region SmuSecondarySweepChannelSetting private members

		protected override void CollectSetting( List< ICommandCache > commands )
		{
			this.StepOn( this.step ).Collect( commands );
		}
		
		/// <summary>
		/// Moves all four bias settings to the new unit, then sets the stored power compliance
		/// again so it passes through the same clipping.
		/// </summary>
		protected override void ConformToUnit( Smu unit )
		{
			this.start.Assign(unit);
			this.stop.Assign(unit);
			this.step.Assign(unit);
			this.zero.Assign(unit);

			SetPowerComplianceInRange( this.powerCompliance );
		}

		protected override IQualifiedDouble CreateAutoRangingStep()
		{
			return Traits.CreateAutoRangingVsValue( +0.0 );
		}
		
		protected override IQualifiedDouble GetPowerCompliance()
		{
			return SetupIntrinsic.CreatePwrCmp( this.Unit , this.powerCompliance );
		}
		
		protected override void SetPowerCompliance( IQualifiedDouble value )
		{
			SetPowerComplianceInRange( value.Value );
		}

		protected override IQualifiedDouble[] GetPowerCompliances()
		{
			return Traits.GetTypicalPowerCompliances();
		}

		#endregion
		
		#region SmuSecondaryVSweepChannelSetting members
		
		protected override Double GetStartSetting()
		{
			return this.start.Source.Value;
		}
		
		protected override Double GetStopSetting()
		{
			return this.stop.Source.Value;
		}
		
		#endregion
		
		private void SetPowerComplianceInRange( Double value )
		{
			this.powerCompliance = Clip( Math.Abs( value ) , 0.0 , 0.0 );
		}

		public override bool IsHighVoltage
		{
			get{ return this.start.IsHighVoltage || this.stop.IsHighVoltage; }
		}
	}

	#endregion
	
	#region SmuStaircaseSpotCommonSetting class
	
	/// <summary>
	/// Spot common setting used for staircase mode. It adds no commands when collecting, and its
	/// stillness test always reports false.
	/// </summary>
	public class SmuStaircaseSpotCommonSetting: SmuSpotCommonSetting
	{
		public SmuStaircaseSpotCommonSetting( ISetupContext context ): base( context )
		{
		}

		protected override void CollectSetting( List< ICommandCache > commands )
		{
		}

		protected override bool TestSettingStillness()
		{
			return false;
		}
	}
	#endregion
}
