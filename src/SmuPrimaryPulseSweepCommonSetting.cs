/*
 * Builds the cached sweep, step-count and arm/trigger-count commands for a pulsed primary SMU
 * sweep and hands them to the base class through CollectSetting. Setters from the sweep interfaces
 * write into the mcpws command set. SetMode and SetStepCount keep the trigger counts equal to the
 * step count, doubled when the locus is not SingleLocus. A second set, interlaced, starts from
 * mcpws and is sent instead when the interlacing count is at least two and every mcpws command
 * reports Cached. For indexes after the first, its step and trigger counts come from
 * GetInterlacedStepCount. Changing polarity or interlacing count rebuilds indexer and duplex, and
 * rebuilds interlaced from mcpws after calling ClearCache on each command.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Agilent.B1500.Transport;

using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives; // ISetupContext
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using command = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
    using ServiceInterface = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    public class SmuPrimaryPulseSweepCommonSetting : SmuPrimarySweepCommonSetting
    {
        /// <summary>
        /// Defaults for this class. An interlacing count of 1 keeps CollectSetting out of its
        /// interlaced branch, because that branch needs a count of at least 2. The 21 sweep points
        /// are written by the constructor to both point commands and both trigger-count commands.
        /// </summary>
        public class InterlacingCountTraits : SmuPrimarySweepCommonSetting.InterlacingCountTraits
        {
            public const int DefaultValue = 1;
            public const int DefaultStepCount = 21;
        }

        #region member data definition
        /// <summary>
        /// Groups the nine commands that describe one sweep: continuous trigger, arm and trigger
        /// counts for acquire and transient, sweep start mode and spacing, and voltage or current
        /// point counts. Two instances are kept, mcpws and interlaced.
        /// </summary>
        struct McpwsParam
        {
            public command.Command<command.SourFuncTrigContOn> trigContOn; // SOUR:FUNC:MODE:TRIG:CONT:ON
            public command.Command<command.ArmAcqCoun> aac; // ARM:ACQ:COUN
            public command.Command<command.ArmTranCoun> atc; // ARM:TRAN:COUN
            public command.Command<command.TrigAcqCoun> tac; // TRIG:ACQ:COUN
            public command.Command<command.TrigTranCoun> ttc; // TRIG:TRAN:COUN
            public command.Command<command.SourSweSta> mode; // SOUR:SWE:STA
            public command.Command<command.SourSweSpac> spacing; // SOUR:SWE:SPAC
            public command.Command<command.SourVoltPoin> vStep; // SOUR:VOLT:POIN
            public command.Command<command.SourCurrPoin> iStep; // SOUR:CURR:POIN
        }

        /// <summary>
        /// Holds the settings that the setters write to. GetMode and GetStepCount read from it, and
        /// TestSettingStillness checks only its caches.
        /// </summary>
        McpwsParam mcpws;

        /// <summary>
        /// Command set sent in place of mcpws while interlacing. CollectSetting rewrites its point
        /// and trigger counts for every index after the first.
        /// </summary>
        McpwsParam interlaced;

        ServiceInterface.SmuOutputMode outpMode;
        ServiceInterface.SweepPolarity polarity;

        /// <summary>
        /// Supplies the Count and Index that CollectSetting uses to decide whether and where it is
        /// interlacing.
        /// </summary>
        IIndexer indexer;
        /// <summary>
        /// Rebuilt from polarity whenever polarity or the interlacing count changes, and returned
        /// by GetDuplex.
        /// </summary>
        IIndexer duplex;

        ISmuSweepModeSurrogate surrogate;
        #endregion

        #region construction/destruction
        public SmuPrimaryPulseSweepCommonSetting(ISetupContext context, ISmuSweepModeSurrogate surrogate)
            : base(context)
        {
            mcpws.trigContOn = new command.Command<command.SourFuncTrigContOn>();
            mcpws.aac = new command.Command<command.ArmAcqCoun>();
            mcpws.atc = new command.Command<command.ArmTranCoun>();
            mcpws.tac = new command.Command<command.TrigAcqCoun>();
            mcpws.ttc = new command.Command<command.TrigTranCoun>();
            mcpws.mode = new command.Command<command.SourSweSta>();
            mcpws.spacing = new command.Command<command.SourSweSpac>();
            mcpws.vStep = new command.Command<command.SourVoltPoin>();
            mcpws.iStep = new command.Command<command.SourCurrPoin>();

            // set default values to buffers
            mcpws.mode.Buffer.Mode = SweepMode.LinearSingle;
            // Mode and spacing are always given the same SweepMode, here and in SetMode.
            mcpws.spacing.Buffer.Mode = SweepMode.LinearSingle;
            // Both point commands get the same value, so GetStepCount can read vStep alone
            // whatever the output mode is. The trigger counts start equal to the step count.
            mcpws.vStep.Buffer.Points = mcpws.iStep.Buffer.Points = InterlacingCountTraits.DefaultStepCount;
            mcpws.tac.Buffer.Count = mcpws.ttc.Buffer.Count = InterlacingCountTraits.DefaultStepCount;

            // interlaced is built after the defaults are written, from each matching mcpws
            // command.
            interlaced.trigContOn = new command.Command<command.SourFuncTrigContOn>(mcpws.trigContOn);
            interlaced.aac = new command.Command<command.ArmAcqCoun>(mcpws.aac);
            interlaced.atc = new command.Command<command.ArmTranCoun>(mcpws.atc);
            interlaced.tac = new command.Command<command.TrigAcqCoun>(mcpws.tac);
            interlaced.ttc = new command.Command<command.TrigTranCoun>(mcpws.ttc);
            interlaced.mode = new command.Command<command.SourSweSta>(mcpws.mode);
            interlaced.spacing = new command.Command<command.SourSweSpac>(mcpws.spacing);
            interlaced.vStep = new command.Command<command.SourVoltPoin>(mcpws.vStep);
            interlaced.iStep = new command.Command<command.SourCurrPoin>(mcpws.iStep);

            // Voltage is the default output mode, so vStep is the step command sent until
            // SetIVOutputMode changes it.
            outpMode = ServiceInterface.SmuOutputMode.Voltage;
            polarity = default(ServiceInterface.SweepPolarity);

            // A count of 1 keeps CollectSetting in its non-interlaced branch until
            // SetInterlacingCount yields a count of 2 or more.
            indexer = SmuPrimarySweepCommonSetting.CreateIndexer(InterlacingCountTraits.DefaultValue);
            duplex = SmuPrimarySweepCommonSetting.CreateDuplex(polarity);

            this.surrogate = Typesafe.ThrowForNull(surrogate);
        }
        #endregion

        #region private helper method
        /// <summary>
        /// Appends one command set in a fixed order: continuous trigger, sweep mode, spacing, the
        /// step command matching outpMode, then the arm and trigger counts. Only one of vStep and
        /// iStep is added, and an output mode outside the six listed cases adds neither.
        /// </summary>
        void CommandsAddMcpws(List<ICommandCache> commands, McpwsParam mcpws)
        {
            commands.Add(mcpws.trigContOn);
            commands.Add(mcpws.mode);
            commands.Add(mcpws.spacing);
            switch (outpMode)
            {
                case ServiceInterface.SmuOutputMode.Voltage:
                case ServiceInterface.SmuOutputMode.VoltageMonitorCurrent:
                case ServiceInterface.SmuOutputMode.VPulse: // a pulsed primary channel reports VPulse/IPulse
                    commands.Add(mcpws.vStep);
                    break;
                case ServiceInterface.SmuOutputMode.Current:
                case ServiceInterface.SmuOutputMode.CurrentMonitorVoltage:
                case ServiceInterface.SmuOutputMode.IPulse:
                    commands.Add(mcpws.iStep);
                    break;
            }
            commands.Add(mcpws.aac);
            commands.Add(mcpws.atc);
            commands.Add(mcpws.tac);
            commands.Add(mcpws.ttc);
        }

        /// <summary>
        /// Returns true only if the buffers match for both arm counts, both trigger counts, mode,
        /// spacing and both point commands. trigContOn is not compared. Checking stops at the first
        /// group that differs.
        /// </summary>
        bool McpwsParamBufferEquals(McpwsParam srcX, McpwsParam srcY)
        {
            if (!(srcX.aac.BufferEquals(srcY.aac) && srcX.atc.BufferEquals(srcY.atc) && srcX.tac.BufferEquals(srcY.tac) && srcX.ttc.BufferEquals(srcY.ttc)))
                return false;

            if (!(srcX.mode.BufferEquals(srcY.mode) && srcX.spacing.BufferEquals(srcY.spacing)))
                return false;
            if (!(srcX.vStep.BufferEquals(srcY.vStep) && srcX.iStep.BufferEquals(srcY.iStep)))
                return false;

            return true;
        }
        #endregion

        #region protected overrides
        /// <summary>
        /// Chooses which command set to send and reports its trigger count. With an interlacing
        /// count of 2 or more and every mcpws command cached, index 0 sends interlaced, rebuilt
        /// from mcpws when their buffers differ. Later indexes send interlaced with reduced counts.
        /// Otherwise mcpws is sent, and interlaced is rebuilt from mcpws if they differ.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands)
        {
            if (indexer.Count >= 2 && TestSettingStillness())
            {
                if (indexer.Index == 0)
                {
                    // At index 0, interlaced may still hold the reduced counts from a previous
                    // pass. Rebuilding it from mcpws when the buffers differ brings back the full
                    // point and trigger counts before sending.
                    if (!McpwsParamBufferEquals(interlaced, mcpws))
                    {
                        // clean up 'interlaced'
                        interlaced = new McpwsParam();
                        interlaced.trigContOn = new command.Command<command.SourFuncTrigContOn>(mcpws.trigContOn);
                        interlaced.aac = new command.Command<command.ArmAcqCoun>(mcpws.aac);
                        interlaced.atc = new command.Command<command.ArmTranCoun>(mcpws.atc);
                        interlaced.tac = new command.Command<command.TrigAcqCoun>(mcpws.tac);
                        interlaced.ttc = new command.Command<command.TrigTranCoun>(mcpws.ttc);
                        interlaced.mode = new command.Command<command.SourSweSta>(mcpws.mode);
                        interlaced.spacing = new command.Command<command.SourSweSpac>(mcpws.spacing);
                        interlaced.vStep = new command.Command<command.SourVoltPoin>(mcpws.vStep);
                        interlaced.iStep = new command.Command<command.SourCurrPoin>(mcpws.iStep);
                    }
                    CommandsAddMcpws(commands, interlaced);
                    // Reports the full trigger count held in mcpws rather than a reduced one.
                    NotifyTriggerCountChanged(mcpws.tac.Buffer.Count);
                }
                else
                {
                    int stepCount = GetInterlacedStepCount(); // one point fewer, unless the sweep has only one
                    {
                        interlaced.vStep.Buffer.Points = interlaced.iStep.Buffer.Points = stepCount;
                    }
                    // Example: if GetInterlacedStepCount returns 20 and the locus is not
                    // SingleLocus, both trigger counts become 40. With SingleLocus they become 20.
                    int count = stepCount * (GetMode().Locus == command.SweepMode.SingleLocus ? 1 : 2);
                    {
                        interlaced.tac.Buffer.Count = interlaced.ttc.Buffer.Count = count;
                    }
                    CommandsAddMcpws(commands, interlaced);
                    // Only interlaced changes here. mcpws keeps the full counts that GetStepCount
                    // and index 0 rely on.
                    NotifyTriggerCountChanged(count);
                }
            }
            else
            {
                // The rebuild, with ClearCache called on each mcpws command, happens only when the
                // two sets' buffers differ. mcpws is sent either way.
                if (!McpwsParamBufferEquals(mcpws, interlaced))
                {
                    // clean up 'interlaced'
                    interlaced = new McpwsParam();
                    interlaced.trigContOn = new command.Command<command.SourFuncTrigContOn>(mcpws.trigContOn.ClearCache());
                    interlaced.aac = new command.Command<command.ArmAcqCoun>(mcpws.aac.ClearCache());
                    interlaced.atc = new command.Command<command.ArmTranCoun>(mcpws.atc.ClearCache());
                    interlaced.tac = new command.Command<command.TrigAcqCoun>(mcpws.tac.ClearCache());
                    interlaced.ttc = new command.Command<command.TrigTranCoun>(mcpws.ttc.ClearCache());
                    interlaced.mode = new command.Command<command.SourSweSta>(mcpws.mode.ClearCache());
                    interlaced.spacing = new command.Command<command.SourSweSpac>(mcpws.spacing.ClearCache());
                    interlaced.vStep = new command.Command<command.SourVoltPoin>(mcpws.vStep.ClearCache());
                    interlaced.iStep = new command.Command<command.SourCurrPoin>(mcpws.iStep.ClearCache());
                }
                CommandsAddMcpws(commands, mcpws);
                NotifyTriggerCountChanged(mcpws.tac.Buffer.Count);
            }
        }

        protected override bool TestSettingStillness()
        {
            // Stillness depends only on the caches of 'mcpws' and checks the step command that
            // CommandsAddMcpws sends for the output mode: vStep for Voltage, VoltageMonitorCurrent and
            // VPulse, iStep for the others.
            return outpMode == ServiceInterface.SmuOutputMode.Voltage || outpMode == ServiceInterface.SmuOutputMode.VoltageMonitorCurrent || outpMode == ServiceInterface.SmuOutputMode.VPulse ?
                mcpws.trigContOn.Cached &&
                mcpws.aac.Cached &&
                mcpws.atc.Cached &&
                mcpws.tac.Cached &&
                mcpws.ttc.Cached &&
                mcpws.mode.Cached &&
                mcpws.spacing.Cached &&
                mcpws.vStep.Cached
                :
                mcpws.trigContOn.Cached &&
                mcpws.aac.Cached &&
                mcpws.atc.Cached &&
                mcpws.tac.Cached &&
                mcpws.ttc.Cached &&
                mcpws.mode.Cached &&
                mcpws.spacing.Cached
                && mcpws.iStep.Cached;
        }
        #endregion

        #region ISmuSweepSetting implmentation
        /// <summary>
        /// Reads the mode buffer. Spacing always holds the same value because SetMode writes both.
        /// </summary>
        protected override command.SweepMode GetMode()
        {
            return mcpws.mode.Buffer.Mode;
        }
        
        /// <summary>
        /// Writes the mode to both mode and spacing, notifies the surrogate, then recomputes the
        /// trigger counts. The recompute is needed because the locus of the new mode decides
        /// whether the counts are doubled.
        /// </summary>
        protected override void SetMode(command.SweepMode value)
        {
            mcpws.mode.Buffer.Mode = value;
            mcpws.spacing.Buffer.Mode = value;

            surrogate.ActForSweepModeChange();

            SetTriggerCount();
        }
        #endregion

        #region ISmuPrimarySweepSetting implementation
        protected override ServiceInterface.SweepPolarity GetPolarity()
        {
            return polarity;
        }

        protected override void SetPolarity(ServiceInterface.SweepPolarity value)
        {
            // polarity is assigned inside the call, so duplex is built from the new value.
            duplex = SmuPrimarySweepCommonSetting.CreateDuplex(polarity = value);

            // The indexer is recreated with its current Count, so the interlacing count is kept
            // across a polarity change.
            indexer = SmuPrimarySweepCommonSetting.CreateIndexer(indexer.Count);

            // clean up 'interlaced'
            interlaced = new McpwsParam();
            // interlaced is rebuilt from mcpws after ClearCache on each command, in the same way
            // as SetInterlacingCount does.
            interlaced.trigContOn = new command.Command<command.SourFuncTrigContOn>(mcpws.trigContOn.ClearCache());
            interlaced.aac = new command.Command<command.ArmAcqCoun>(mcpws.aac.ClearCache());
            interlaced.atc = new command.Command<command.ArmTranCoun>(mcpws.atc.ClearCache());
            interlaced.tac = new command.Command<command.TrigAcqCoun>(mcpws.tac.ClearCache());
            interlaced.ttc = new command.Command<command.TrigTranCoun>(mcpws.ttc.ClearCache());
            interlaced.mode = new command.Command<command.SourSweSta>(mcpws.mode.ClearCache());
            interlaced.spacing = new command.Command<command.SourSweSpac>(mcpws.spacing.ClearCache());
            interlaced.vStep = new command.Command<command.SourVoltPoin>(mcpws.vStep.ClearCache());
            interlaced.iStep = new command.Command<command.SourCurrPoin>(mcpws.iStep.ClearCache());
        }
        #endregion

        #region ISmuSweepStepSetting implementation
        protected override int GetStepCount()
        {
            // Reads vStep only. This holds in current mode too, because SetStepCount and the
            // constructor always give vStep and iStep the same point count.
            return mcpws.vStep.Buffer.Points;
        }

        protected override void SetStepCount(int value)
        {
            // The value is clipped to the range 1 to 2500 before use, so 0 becomes 1 and 3000
            // becomes 2500.
            mcpws.vStep.Buffer.Points = mcpws.iStep.Buffer.Points = InstrumentalSetting.Clip(value, 1, 2500);

            SetTriggerCount();
        }

        /// <summary>
        /// Sets both mcpws trigger counts to the step count, doubled unless the mode's locus is
        /// SingleLocus, and reports the result. Example: 2500 points with a non-single locus give
        /// 5000.
        /// </summary>
        void SetTriggerCount()
        {
            int count = GetStepCount() * (GetMode().Locus == command.SweepMode.SingleLocus ? 1 : 2);
            mcpws.tac.Buffer.Count = mcpws.ttc.Buffer.Count = count;
            NotifyTriggerCountChanged(count);
        }
        #endregion

        protected override void SetIVOutputMode(ServiceInterface.SmuOutputMode value)
        {
            // Only stored here. It takes effect at the next CollectSetting, where it selects vStep
            // or iStep, and in TestSettingStillness.
            outpMode = value;
        }

        protected override void SetChNumInfo(command.Channel value)
        {
            // All nine mcpws commands get the same channel. trigContOn's buffer is cast to
            // SourFuncTrigCont to reach its Channel. interlaced is not updated here.
            mcpws.mode.Buffer.Channel = mcpws.spacing.Buffer.Channel = mcpws.vStep.Buffer.Channel = mcpws.iStep.Buffer.Channel = ((command.SourFuncTrigCont)mcpws.trigContOn.Buffer).Channel = mcpws.aac.Buffer.Channel = mcpws.atc.Buffer.Channel = mcpws.tac.Buffer.Channel = mcpws.ttc.Buffer.Channel = value;
        }

        #region ISmuSweepInterlacing implementation
        protected override IIndexer GetInterlacing()
        {
            return indexer;
        }

        protected override void SetInterlacingCount(int value)
        {
            // The count is clipped to the inherited MinValue to MaxValue range. duplex is rebuilt
            // from the unchanged polarity alongside the new indexer.
            indexer = SmuPrimarySweepCommonSetting.CreateIndexer(InstrumentalSetting.Clip(value, InterlacingCountTraits.MinValue, InterlacingCountTraits.MaxValue));
            duplex = SmuPrimarySweepCommonSetting.CreateDuplex(polarity);
            // preparation for a new sweep setting
            interlaced = new McpwsParam();
            interlaced.trigContOn = new command.Command<command.SourFuncTrigContOn>(mcpws.trigContOn.ClearCache());
            interlaced.aac = new command.Command<command.ArmAcqCoun>(mcpws.aac.ClearCache());
            interlaced.atc = new command.Command<command.ArmTranCoun>(mcpws.atc.ClearCache());
            interlaced.tac = new command.Command<command.TrigAcqCoun>(mcpws.tac.ClearCache());
            interlaced.ttc = new command.Command<command.TrigTranCoun>(mcpws.ttc.ClearCache());
            interlaced.mode = new command.Command<command.SourSweSta>(mcpws.mode.ClearCache());
            interlaced.spacing = new command.Command<command.SourSweSpac>(mcpws.spacing.ClearCache());
            interlaced.vStep = new command.Command<command.SourVoltPoin>(mcpws.vStep.ClearCache());
            interlaced.iStep = new command.Command<command.SourCurrPoin>(mcpws.iStep.ClearCache());
        }
        #endregion

        protected override IIndexer GetDuplex()
        {
            return duplex;
        }
    }
}
