/*
 * Arms the bias and monitor channels of an IV trace by writing commands to each channel's frame
 * through Context.Cuios. ApplyTriggerSequence first reduces both channel sets to their distinct
 * frames. If both sets sit in one shared frame, every channel is armed from the automatic internal
 * source. Otherwise every channel is armed from DIO 2, and applyMainTrigger then sets the
 * frame-level trigger lines.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using System.Collections;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public class IvTracerInternalTrigger : InternalTrigger
	{
		public IvTracerInternalTrigger(ISetupContext Context)
			: base(Context)
		{

		}

		/// <summary>
		/// Marks which of the four frames hold any bias or monitor channel; a FrameIndex outside
		/// 0–3 throws IndexOutOfRangeException here.
		/// </summary>
		private void applyMainTrigger(ChannelCollection bias, ChannelCollection monitor)
		{
			bool[] a_cuios = new bool[4];

			for (int i = 0; i < a_cuios.Length; i++)
			{
				a_cuios[i] = false;
			}

			foreach (Channel ch in monitor)
			{
				int nFrame = ch.FrameIndex;
				a_cuios[nFrame] = true;
			}

			foreach (Channel ch in bias)
			{
				int nFrame = ch.FrameIndex;
				a_cuios[nFrame] = true;
			}

			const int TrigCtrl_EXT = 1;
			const int TrigCtrl_TIN = 2;
			const int TrigCtrl_DIN = 2;

			// EXT goes to frame 0 only, and it is written before the loop, so frame 0 also gets a
			// TIN or DIN command afterwards.
			SourDigExtFuncDio MainTrigOut2PinCmd = new SourDigExtFuncDio(TrigCtrl_EXT);

			// Trigger Out (DIO No. 2) -> Trigger In
			Context.Cuios[0].Write(MainTrigOut2PinCmd);

			//O[0], O[1], O[2], O[3] -> DIO No. 4(Trigger In)
			for (int i = 0; i < a_cuios.Length; i++)
			{
				// Frames without a Cuios entry are skipped; with two entries, frames 2 and 3 get
				// nothing even if marked.
				if (i < Context.Cuios.Count)
				{
					if (a_cuios[i])
					{
						SourDigExtFuncTinp getExtTinpCmd = new SourDigExtFuncTinp(TrigCtrl_TIN);
						Context.Cuios[i].Write(getExtTinpCmd);
					}
					else
					{
						SourDigExtFuncDinp getExtDinpCmd = new SourDigExtFuncDinp(TrigCtrl_DIN);
						Context.Cuios[i].Write(getExtDinpCmd);
					}
				}
			}
		}

		/// <summary>
		/// Each distinct FrameIndex is kept once, as a boxed int in first-seen order; channels in
		/// frames 1, 1, 3 give [1, 3].
		/// </summary>
		private ArrayList channelsToFrameList(ChannelCollection cc)
		{
			ArrayList frameList = new ArrayList();
			int a_frameIndex ;

			foreach (Channel ch in cc)
			{
				a_frameIndex = ch.FrameIndex;
				if (!frameList.Contains(a_frameIndex))
				{
					frameList.Add(a_frameIndex);
				}
			}

			return frameList;
		}

		/// <summary>
		/// One object of each command kind is reused: its Channel is reassigned for each channel
		/// before the arm, timer and output-off commands go to that channel's frame.
		/// </summary>
		private void applyAutomaticInternalTrigger(ChannelCollection bias, ChannelCollection monitor)
		{
			ArmTranSourAint setupOutputArmCmd = new ArmTranSourAint();
			TrigTranSourTimer setupOutputTriggerTimerCmd = new TrigTranSourTimer();
			SourToutStatOff setupOutputTriggerStatCmdOff = new SourToutStatOff();

			foreach (Channel ch in bias)
			{
				int nFrame = ch.FrameIndex;
				// Auto 
				setupOutputArmCmd.Channel = setupOutputTriggerTimerCmd.Channel
				= setupOutputTriggerStatCmdOff.Channel = ch;
				Context.Cuios[nFrame].Write(setupOutputArmCmd);
				Context.Cuios[nFrame].Write(setupOutputTriggerTimerCmd);
				Context.Cuios[nFrame].Write(setupOutputTriggerStatCmdOff);
			}

			ArmAcqSourAint setupInputArmCmd = new ArmAcqSourAint();
			TrigAcqSourTimer setupInputTriggerTimerCmd = new TrigAcqSourTimer();
			SensToutStatOff setupInputTriggerStatCmdOff = new SensToutStatOff();

			foreach (Channel ch in monitor)
			{
				int nFrame = ch.FrameIndex;
				// Auto
				setupInputArmCmd.Channel = setupInputTriggerTimerCmd.Channel
				= setupInputTriggerStatCmdOff.Channel = ch;
				Context.Cuios[nFrame].Write(setupInputArmCmd);
				Context.Cuios[nFrame].Write(setupInputTriggerTimerCmd);
				Context.Cuios[nFrame].Write(setupInputTriggerStatCmdOff);
			}
		}

		/// <summary>
		/// Same per-channel order as the automatic path but armed from DIO 2; the frame trigger
		/// lines are set only after every channel is armed.
		/// </summary>
		private void applyDioTrigger(ChannelCollection bias, ChannelCollection monitor)
		{
			ArmTranSourDio2 setupOutputArmCmd = new ArmTranSourDio2();
			TrigTranSourTimer setupOutputTriggerTimerCmd = new TrigTranSourTimer();
			SourToutStatOff setupOutputTriggerStatCmdOff = new SourToutStatOff();

			foreach (Channel ch in bias)
			{
				int nFrame = ch.FrameIndex;
				setupOutputArmCmd.Channel = setupOutputTriggerTimerCmd.Channel
				= setupOutputTriggerStatCmdOff.Channel = ch;
				Context.Cuios[nFrame].Write(setupOutputArmCmd);
				Context.Cuios[nFrame].Write(setupOutputTriggerTimerCmd);
				Context.Cuios[nFrame].Write(setupOutputTriggerStatCmdOff);
			}

			ArmAcqSourDio2 setupInputArmCmd = new ArmAcqSourDio2();
			TrigAcqSourTimer setupInputTriggerTimerCmd = new TrigAcqSourTimer();
			SensToutStatOff setupInputTriggerStatCmdOff = new SensToutStatOff(); 

			foreach (Channel ch in monitor)
			{
				int nFrame = ch.FrameIndex;
				setupInputArmCmd.Channel = setupInputTriggerTimerCmd.Channel
				= setupInputTriggerStatCmdOff.Channel = ch;
				Context.Cuios[nFrame].Write(setupInputArmCmd);
				Context.Cuios[nFrame].Write(setupInputTriggerTimerCmd);
				Context.Cuios[nFrame].Write(setupInputTriggerStatCmdOff);
			}

			// Main Trig settings
			applyMainTrigger(bias, monitor);
		}

		/// <summary>
		/// Writes nothing when either set is empty. Bias and monitor both only in frame 1 take the
		/// automatic path; bias in frame 0 with monitor in frame 1 takes the DIO path.
		/// </summary>
		public void ApplyTriggerSequence(ChannelCollection biasCh, ChannelCollection monitorCh)
		{
			ArrayList frameListBias = channelsToFrameList(biasCh);
			ArrayList frameListMonitor = channelsToFrameList(monitorCh);

			if (0 == frameListBias.Count || 0 == frameListMonitor.Count)
			{
				return;
			}

			if (1 == frameListBias.Count && 1 == frameListMonitor.Count
			&& (int)frameListBias[0] == (int)frameListMonitor[0])
			{
				applyAutomaticInternalTrigger(biasCh, monitorCh);
			}
			else
			{
				applyDioTrigger(biasCh, monitorCh);
			}
		}
		#region AUTO TEST SECTION
		public void UpdateHighVoltageLamp()
		{
			base.UpdateHighVoltageLamp();
		}
		#endregion AUTO TEST SECTION
	}
}
