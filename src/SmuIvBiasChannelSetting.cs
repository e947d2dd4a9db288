/*
 * Holds the bias settings of one SMU channel in an IV tracer, made of a bias part ("function") and
 * a pulse part whose concrete types follow the output mode: voltage or current, stepping or
 * pulsing. Creating or switching the mode rebuilds both parts. It also records in the shared
 * PulseTimingCheckParams singleton, keyed by frame and slot, whether the channel pulses and
 * whether it forces current. Persistence, command collection and stillness checks go to the bias
 * part and, only in the two pulsing modes, to the pulse part. A nullified setting skips all of
 * these. Data decoders and generators for V/I readout come from the bias part.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
   using System;
   using System.Collections.Generic;
   using Agilent.B1500.DataModels;
   using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
   using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
   using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
   using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
   using Agilent.B1500.Transport;
   using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
   using ChannelDataGenerator = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ChannelDataGenerator;

   public class SmuIvBiasChannelSetting
      : SmuChannelSetting<ISmuBiasChannelSetting>
      , ISmuDataName
   {
      /// <summary>
      /// The bias part's concrete type depends on the mode. It also serves as the operation-range
      /// predicate and the direct-sampling operator.
      /// </summary>
      private SmuBiasChannelSetting function;
      /// <summary>
      /// The pulse part is replaced on every mode switch, so pulse parameters are not carried
      /// across a switch.
      /// </summary>
      private SmuPulseChannelSetting pulse;

      /// <summary>
      /// Kept so that later switches into a pulsing mode reuse the same timing conformity.
      /// </summary>
      private ISmuPulseTimingConformable pulseTiming;

      /// <summary>
      /// Defaults to a virtual SMU descriptor, voltage stepping and a null pulse-timing conformity.
      /// </summary>
      public SmuIvBiasChannelSetting (ISetupContext context) 
         : this (context, SmuDescriptor.CreateVirtual(), SmuOutputMode.VoltageStepping, new NullSmuPulseTimingConformity())
      {
      }

      public SmuIvBiasChannelSetting (ISetupContext context, SmuDescriptor unit, SmuOutputMode mode, ISmuPulseTimingConformable pulseTiming)
         : base(context, unit, mode)
      {
         // A null argument is replaced by a NullSmuPulseTimingConformity, so pulse construction
         // never receives null.
         this.pulseTiming = (pulseTiming == null) ? new NullSmuPulseTimingConformity () : pulseTiming;
         CreateFor (mode, context, SecureSmu (context, unit), this.pulseTiming, out this.function, out this.pulse);
      }

      public ISmuPulseChannelTiming PulseTiming
      {
         // Exposes the pulse part only when the setting is not nullified and the bias part is
         // pulsed. Otherwise a new null timing object is returned on each call.
         get { return ((! Nullified)  &&  (IsPulsed (function))) ?  (ISmuPulseChannelTiming) pulse  :  (ISmuPulseChannelTiming) new NullSmuPulseChannelTiming (); }
      }

      /// <summary>
      /// Compares against exactly 0d, so any nonzero comparison value counts as applicable.
      /// </summary>
      public Boolean OutputVoltageComparisonApplicable { get { return (function.OutputVoltageComparison.Value != 0d); } }

      #region ISmuSetting Members...
      /// <summary>
      /// A nullified setting always counts as still. In pulsing modes the pulse part must also have
      /// no pending updates, counted by collecting them into a throwaway list.
      /// </summary>
      public Boolean TestStillness ()
      {
         if (Nullified)  return true;
         switch (OutputMode)
         {
            case SmuOutputMode.VoltagePulsing:
            case SmuOutputMode.CurrentPulsing:   return (pulse.CollectUpdates (new List<ICommandCache>()) == 0)  &&  (function.TestStillness());
            default:                             return function.TestStillness();
         }
      }

      /// <summary>
      /// The entry name selects a sub-reader for this channel. Pulse values are read only in
      /// pulsing modes, so a stepping channel leaves its pulse part untouched.
      /// </summary>
      public void Read (XferArgs<ISetReader, IvTracerSettingXferEntry.BiasChannelEntry> xfer)
      {
         if (Nullified)  return;

         ISetReader io = null;
         xfer.IO.Get (xfer.Entry.ToString(), ref io);
         function.Read (Xfer.Argue (io, xfer.Entry.Constant));
         switch (OutputMode)
         {
            case SmuOutputMode.VoltagePulsing:
            case SmuOutputMode.CurrentPulsing:   pulse.Read (Xfer.Argue (io, xfer.Entry.Pulse)); break;
         }
      }

      /// <summary>
      /// Mirrors Read: the constant part is always written, and the pulse part only in pulsing
      /// modes.
      /// </summary>
      public void Write (XferArgs<ISetWriter, IvTracerSettingXferEntry.BiasChannelEntry> xfer)
      {
         if (Nullified)  return;

         ISetWriter io = null;
         xfer.IO.Get (xfer.Entry.ToString(), ref io);
         function.Write (Xfer.Argue (io, xfer.Entry.Constant));
         switch (OutputMode)
         {
            case SmuOutputMode.VoltagePulsing:
            case SmuOutputMode.CurrentPulsing:   pulse.Write (Xfer.Argue (io, xfer.Entry.Pulse)); break;
         }
      }
      #endregion

      protected override ISmuOperationRangePredicate OperationRange
      {
         get { return function; }
      }

      /// <summary>
      /// Bias commands are appended before pulse commands. Stepping modes contribute no pulse
      /// commands.
      /// </summary>
      protected override void CollectSetting (List<ICommandCache> commands)
      {
         if (Nullified)  return;

         function.Collect(commands);
         switch (OutputMode)
         {
            case SmuOutputMode.VoltagePulsing:
            case SmuOutputMode.CurrentPulsing:   pulse.Collect (commands); break;
         }
      }

      protected override Int32 PredicateOutputOrder ()
      {
         return function.OutputOrder;
      }

      protected override SmuOutputFunction PredicateOutputFunction ()
      {
         return SmuOutputFunction.Vforce;
      }

      protected override ISmuBiasChannelSetting GetFunction ()
      {
         return this.function;
      }

      protected override ISmuPulseChannelSetting GetPulse ()
      {
         return this.pulse;
      }

      protected override ISmuDirectSamplingOperator GetDirectSampling ()
      {
         return function;
      }

      protected override void ConformToUnit (SmuDescriptor unit)
      {
         // Both parts get the same new SMU so that bias and pulse never refer to different units;
         // the channel's entry in the pulse-timing check moves with them to the new frame and slot.
         var smu = SecureSmu (unit);
         // The old channel is read before Assign so that the pulse-timing entry is moved from the
         // frame and slot being released.
         Channel released = this.function.GetChNumInfo();
         PulseTimingCheckParams.Inst().MoveConstCh(released.FrameIndex, released.SlotNumber, smu.Channel.FrameIndex, smu.Channel.SlotNumber);
         this.function.Assign(smu);
         this.pulse.Assign(smu);
      }

      protected override void ConformToOutputOrder (Int32 value)
      {
         this.function.OutputOrder = value;
      }

      protected override void ConformToOutputMode (SmuOutputMode mode)
      {
         SwitchTo (mode);
      }

      /// <summary>
      /// The bias part chooses the channel, decoders and generator. A decoder entry is added only
      /// if at least one decoder is returned, and a generator only if it is non-null, so a channel
      /// without V/I data adds nothing. CollectV and CollectI follow the same pattern.
      /// </summary>
      protected override void CollectVI (DatumDescriptor vDatum, DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators)
      {
         Channel chNum = Channel.Null;
         ChannelDataDecoder[] decoders = null;
         ChannelDataGenerator generator = null;

         this.function.SelectVI (vDatum, iDatum, out chNum, out decoders, out generator);
         if ((decoders != null)  &&  (decoders.Length > 0))  decoderEntries.Add (new KeyValuePair<Channel, ChannelDataDecoder[]> (chNum, decoders));
         if (generator != null)  generators.Add (generator);
      }

      protected override void CollectV (DatumDescriptor vDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators)
      {
         Channel chNum = Channel.Null;
         ChannelDataDecoder[] decoders = null;
         ChannelDataGenerator generator = null;

         this.function.SelectV (vDatum, out chNum, out decoders, out generator);
         if ((decoders != null)  &&  (decoders.Length > 0))  decoderEntries.Add (new KeyValuePair<Channel, ChannelDataDecoder[]> (chNum, decoders));
         if (generator != null)  generators.Add (generator);
      }

      protected override void CollectI (DatumDescriptor iDatum, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators)
      {
         Channel chNum = Channel.Null;
         ChannelDataDecoder[] decoders = null;
         ChannelDataGenerator generator = null;

         this.function.SelectI (iDatum, out chNum, out decoders, out generator);
         if ((decoders != null)  &&  (decoders.Length > 0))  decoderEntries.Add (new KeyValuePair<Channel, ChannelDataDecoder[]> (chNum, decoders));
         if (generator != null)  generators.Add (generator);
      }

      /// <summary>
      /// Any mode other than the four handled ones throws NotSupportedException.
      /// </summary>
      private void SwitchTo (SmuOutputMode mode)
      {
         switch (mode)
         {
            case SmuOutputMode.VoltageStepping:   SwitchToV(); break;
            case SmuOutputMode.CurrentStepping:   SwitchToI(); break;
            case SmuOutputMode.VoltagePulsing:    SwitchToVPulse(); break;
            case SmuOutputMode.CurrentPulsing:    SwitchToIPulse(); break;
            default:   throw new NotSupportedException("SmuOutputMode: " + mode);
         }
      }

      private void SwitchToV ()
      {
         // The current bias part is passed through an as-cast. When it is a SmuVBiasChannelSetting
         // its values are copied into the new one; when it is a current setting the cast gives
         // null and defaults are used. For example, switching from CurrentStepping to
         // VoltageStepping starts from defaults.
         CreateForVStep (Context, SecureSmu (Context, Unit), this.function as SmuVBiasChannelSetting, out this.function, out this.pulse);
      }
      private void SwitchToI()
      {
         // Same as SwitchToV with the current types: values survive only when the existing bias
         // part is a SmuIBiasChannelSetting.
         CreateForIStep (Context, SecureSmu (Context, Unit), this.function as SmuIBiasChannelSetting, out this.function, out this.pulse);
      }
      private void SwitchToVPulse ()
      {
         // Pulsing switches also pass the stored pulse timing to the new pulse part.
         CreateForVPulse (Context, SecureSmu (Context, Unit), this.pulseTiming, this.function as SmuVBiasChannelSetting, out this.function, out this.pulse);
      }
      private void SwitchToIPulse ()
      {
         CreateForIPulse (Context, SecureSmu (Context, Unit), this.pulseTiming, this.function as SmuIBiasChannelSetting, out this.function, out this.pulse);
      }

      /// <summary>
      /// Used only at construction. The previous-setting argument is always null, so the bias part
      /// starts from defaults.
      /// </summary>
      private static void CreateFor (SmuOutputMode mode, ISetupContext context, Smu smu, ISmuPulseTimingConformable pulseTiming, out SmuBiasChannelSetting function, out SmuPulseChannelSetting pulse)
      {
         switch (mode)
         {
            case SmuOutputMode.VoltageStepping:   CreateForVStep (context, smu, null, out function, out pulse); break;
            case SmuOutputMode.CurrentStepping:   CreateForIStep (context, smu, null, out function, out pulse); break;
            case SmuOutputMode.VoltagePulsing:    CreateForVPulse (context, smu, pulseTiming, null, out function, out pulse); break;
            case SmuOutputMode.CurrentPulsing:    CreateForIPulse (context, smu, pulseTiming, null, out function, out pulse); break;
            default:   throw new NotSupportedException("SmuOutputMode: " + mode);
         }
      }
      private static void CreateForVStep (ISetupContext context, Smu smu, SmuVBiasChannelSetting vSetting, out SmuBiasChannelSetting function, out SmuPulseChannelSetting pulse)
      {
         // Marks this frame and slot as not pulsed. Stepping modes leave the current/voltage flag
         // in the singleton as it was.
         PulseTimingCheckParams.Inst().SetIsPulse(smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);

         function = (vSetting == null)  ?  new SmuVStepBiasChannelSetting (context, smu) : new SmuVStepBiasChannelSetting (vSetting);
         // In stepping modes the pulse part gets no link to the bias part and no timing
         // conformity.
         pulse = new SmuPulseChannelSetting (context, smu);
      }
      private static void CreateForIStep (ISetupContext context, Smu smu, SmuIBiasChannelSetting iSetting, out SmuBiasChannelSetting function, out SmuPulseChannelSetting pulse)
      {
         PulseTimingCheckParams.Inst().SetIsPulse(smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);

         function = (iSetting == null)  ?  new SmuIStepBiasChannelSetting (context, smu) : new SmuIStepBiasChannelSetting (iSetting);
         pulse = new SmuPulseChannelSetting (context, smu);
      }
      private static void CreateForVPulse (ISetupContext context, Smu smu, ISmuPulseTimingConformable pulseTiming, SmuVBiasChannelSetting vSetting, out SmuBiasChannelSetting function, out SmuPulseChannelSetting pulse)
      {
         // Flags the channel as pulsed and as forcing voltage.
         PulseTimingCheckParams.Inst().SetIsPulse(smu.Channel.FrameIndex, smu.Channel.SlotNumber, true);
         PulseTimingCheckParams.Inst().SetIsCurrent(smu.Channel.FrameIndex, smu.Channel.SlotNumber, false);

         var setting = (vSetting == null)  ?  new SmuVPulseBiasChannelSetting (context, smu) : new SmuVPulseBiasChannelSetting (vSetting);
         function = setting;
         // The pulse part receives the same object that becomes the bias part, so both act on one
         // pulse bias setting.
         pulse = new SmuPulseChannelSetting (context, smu, setting, pulseTiming);
      }
      private static void CreateForIPulse (ISetupContext context, Smu smu, ISmuPulseTimingConformable pulseTiming, SmuIBiasChannelSetting iSetting, out SmuBiasChannelSetting function, out SmuPulseChannelSetting pulse)
      {
         // Flags the channel as pulsed and as forcing current.
         PulseTimingCheckParams.Inst().SetIsPulse(smu.Channel.FrameIndex, smu.Channel.SlotNumber, true);
         PulseTimingCheckParams.Inst().SetIsCurrent(smu.Channel.FrameIndex, smu.Channel.SlotNumber, true);

         var setting = (iSetting == null)  ?  new SmuIPulseBiasChannelSetting (context, smu) : new SmuIPulseBiasChannelSetting (iSetting);
         function = setting;
         pulse = new SmuPulseChannelSetting (context, smu, setting, pulseTiming);
      }

      /// <summary>
      /// Reports the channel of the bias part. ConformToUnit relies on this to find the slot being
      /// released.
      /// </summary>
      public Channel GetChNumInfo()
      {
         return function.GetChNumInfo();
      }
       
      /// <summary>
      /// The trigger-count callbacks are registered on the current bias part only. A mode switch
      /// replaces that object, so registrations made before the switch stay with the old instance.
      /// </summary>
      public void RegisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common)
      {
          function.RegisterTriggerCountChangedCallbacks(common);
      }

      public void UnregisterTriggerCountChangedCallbacks(SmuPrimarySweepCommonSetting common)
      {
          function.UnregisterTriggerCountChangedCallbacks(common);
      }

      /// <summary>
      /// Taken from the bias part, so the answer follows the current mode and unit.
      /// </summary>
      public override bool IsHighVoltage
      {
         get { return function.IsHighVoltage; }
      }
   }
}
