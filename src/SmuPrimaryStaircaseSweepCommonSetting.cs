/*
 * Builds the SMU instrument commands for a staircase sweep and, on each collect, picks which of
 * two command sets to emit. The setters write into mcws and recompute the trigger counts whenever
 * the step count or sweep mode changes. interlaced holds a copy of mcws, which CollectSetting
 * sends instead once interlacing has two or more passes and every needed mcws command reports
 * Cached. Changing polarity or interlacing count rebuilds the indexers and reseeds interlaced from
 * mcws after clearing the mcws caches. The surrogate is told of each sweep mode change before the
 * trigger counts are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;


namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	/// <summary>
	/// Keeps two parallel sets of nine commands: mcws follows the requested setting, and interlaced
	/// is what gets sent for interlaced passes.
	/// </summary>
	public class SmuPrimaryStaircaseSweepCommonSetting : SmuPrimarySweepCommonSetting
	{
		/// <summary>
		/// Defaults used by the constructor: an interlacing count of 1, which keeps CollectSetting
		/// on the plain path, and 101 sweep points. SetInterlacingCount bounds its value with
		/// MinValue and MaxValue, which come from the base traits.
		/// </summary>
		public class InterlacingCountTraits : SmuPrimarySweepCommonSetting.InterlacingCountTraits
		{
			public const int DefaultValue = 1;
			public const int DefaultStepCount = 101;

			public InterlacingCountTraits()
			{
			}
		}

		public SmuPrimaryStaircaseSweepCommonSetting(ISetupContext context, ISmuSweepModeSurrogate
			 surrogate)
			: base(context)
		{
			// Each command starts empty and is then given the IV sweep defaults below. mcws must
			// be fully built before interlaced copies it.
			this.mcws = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
			this.mcws.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
				>();
			this.mcws.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
				>();
			this.mcws.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
				>();
			this.mcws.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
				>();
			this.mcws.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
				>();
			this.mcws.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
				>();
			this.mcws.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
				>();
			this.mcws.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
				>();
			this.mcws.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
				>();
			this.mcws.mode.Buffer.Mode = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.LinearSingle;
			// default value for IV sweep.
			this.mcws.spacing.Buffer.Mode = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.LinearSingle;
			// default value for IV sweep.
			this.mcws.vStep.Buffer.Points = InterlacingCountTraits.DefaultStepCount;
			this.mcws.iStep.Buffer.Points = InterlacingCountTraits.DefaultStepCount;
			// Both trigger counts start at 101, matching the point count. SetTriggerCount later
			// keeps them at the step count, or at twice the step count when the mode's Locus is
			// not SingleLocus.
			this.mcws.tac.Buffer.Count = this.mcws.ttc.Buffer.Count = InterlacingCountTraits.DefaultStepCount;
			// TriggerAcq/TransientCount
			this.interlaced = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
			// interlaced starts as a copy of each mcws command, made through the Command copy
			// constructor. The two sets therefore hold equal buffers until a setter changes mcws.
			this.interlaced.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
				>(this.mcws.trigContOn);
			this.interlaced.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
				>(this.mcws.aac);
			this.interlaced.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
				>(this.mcws.atc);
			this.interlaced.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
				>(this.mcws.tac);
			this.interlaced.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
				>(this.mcws.ttc);
			this.interlaced.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
				>(this.mcws.mode);
			this.interlaced.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
				>(this.mcws.spacing);
			this.interlaced.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
				>(this.mcws.vStep);
			this.interlaced.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
				>(this.mcws.iStep);
			this.outpMode = SmuOutputMode.Voltage;
			this.polarity = SweepPolarity.Single;
			// With a count of 1, CollectSetting sees Count below 2 and sends mcws directly.
			this.indexer = CreateIndexer(InterlacingCountTraits.DefaultValue);
			this.duplex = CreateDuplex(this.polarity);
			// Throws for a null surrogate. SetMode calls into it unconditionally.
			this.surrogate = Typesafe.ThrowForNull<ISmuSweepModeSurrogate>(surrogate);
		}

		/// <summary>
		/// Groups the nine commands of one setting so the whole set can be copied, compared and
		/// emitted together.
		/// </summary>
		private struct McwsParam
		{
			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
				> trigContOn;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
				> aac;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
				> atc;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
				> tac;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
				> ttc;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
				> mode;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
				> spacing;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
				> vStep;

			public Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
				> iStep;
		}

		/// <summary>
		/// Appends one set in a fixed order: trigContOn, mode, spacing, the point command, then
		/// aac, atc, tac and ttc. Only one of vStep and iStep is sent, chosen by outpMode. An
		/// output mode outside the four cases listed adds neither.
		/// </summary>
		private void CommandsAddMcws(List<ICommandCache> commands, SmuPrimaryStaircaseSweepCommonSetting.McwsParam
			 mcws)
		{
			commands.Add(mcws.trigContOn);
			commands.Add(mcws.mode);
			commands.Add(mcws.spacing);
			switch (this.outpMode)
			{
				case SmuOutputMode.Voltage:
				case SmuOutputMode.CompliantVoltage:
				{
					commands.Add(mcws.vStep);
					break;
				}

				case SmuOutputMode.Current:
				case SmuOutputMode.CompliantCurrent:
				{
					commands.Add(mcws.iStep);
					break;
				}
			}
			commands.Add(mcws.aac);
			commands.Add(mcws.atc);
			commands.Add(mcws.tac);
			commands.Add(mcws.ttc);
		}

		/// <summary>
		/// Compares every buffer except trigContOn's, so a difference only in trigContOn never
		/// causes interlaced to be rebuilt.
		/// </summary>
		private bool McwsParamBufferEquals(SmuPrimaryStaircaseSweepCommonSetting.McwsParam
			 srcX, SmuPrimaryStaircaseSweepCommonSetting.McwsParam srcY)
		{
			return srcX.aac.BufferEquals(srcY.aac) && srcX.atc.BufferEquals(srcY.atc) && srcX
				.tac.BufferEquals(srcY.tac) && srcX.ttc.BufferEquals(srcY.ttc) && srcX.mode.BufferEquals
				(srcY.mode) && srcX.spacing.BufferEquals(srcY.spacing) && srcX.vStep.BufferEquals
				(srcY.vStep) && srcX.iStep.BufferEquals(srcY.iStep);
		}

		/// <summary>
		/// Takes one of three paths. If interlacing is below two passes, or any needed mcws command
		/// isn't cached, mcws itself is sent. On the first interlaced pass (Index 0), interlaced is
		/// brought up to date with mcws and then sent. On later passes, the point and count buffers
		/// of interlaced are overwritten from the interlaced step count and interlaced is sent,
		/// leaving mcws untouched.
		/// </summary>
		protected override void CollectSetting(List<ICommandCache> commands)
		{
			if ((this.indexer.Count < 2) || (!TestSettingStillness()))
			{
				// When mcws has drifted from interlaced, interlaced is reseeded from mcws.
				// ClearCache is called on each mcws command as it is copied.
				if (!McwsParamBufferEquals(mcws, interlaced))
				{
					this.interlaced = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
					this.interlaced.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
						>(mcws.trigContOn.ClearCache());
					this.interlaced.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
						>(mcws.aac.ClearCache());
					this.interlaced.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
						>(mcws.atc.ClearCache());
					this.interlaced.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
						>(mcws.tac.ClearCache());
					this.interlaced.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
						>(mcws.ttc.ClearCache());
					this.interlaced.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
						>(mcws.mode.ClearCache());
					this.interlaced.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
						>(mcws.spacing.ClearCache());
					this.interlaced.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
						>(mcws.vStep.ClearCache());
					this.interlaced.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
						>(mcws.iStep.ClearCache());
				}
				// The trigger count reported is the one stored in mcws by SetTriggerCount.
				CommandsAddMcws(commands, mcws);
				NotifyTriggerCountChanged(mcws.tac.Buffer.Count);
			}
			else
			{
				if (indexer.Index == 0)
				{
					// Unlike the reseed on the plain path, ClearCache is not called here, so the
					// Cached state of mcws stays as it was.
					if (!McwsParamBufferEquals(interlaced, mcws))
					{
						this.interlaced = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
						this.interlaced.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
							>(mcws.trigContOn);
						this.interlaced.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
							>(mcws.aac);
						this.interlaced.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
							>(mcws.atc);
						this.interlaced.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
							>(mcws.tac);
						this.interlaced.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
							>(mcws.ttc);
						this.interlaced.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
							>(mcws.mode);
						this.interlaced.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
							>(mcws.spacing);
						this.interlaced.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
							>(mcws.vStep);
						this.interlaced.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
							>(mcws.iStep);
					}
					// interlaced is sent here, but the reported count still comes from mcws.
					CommandsAddMcws(commands, interlaced);
					NotifyTriggerCountChanged(mcws.tac.Buffer.Count);
				}
				else
				{
					//
					// Optimization for interlaced sweep
					//
					int step = GetInterlacedStepCount(); // one point fewer, unless the sweep has only one
					// These writes change only interlaced, and mcws keeps the full step count. On
					// the next Index 0 pass the buffers then differ whenever step differs from the
					// mcws point count, so interlaced is reseeded.
					this.interlaced.vStep.Buffer.Points = step;
					// update model for another optimization.
					this.interlaced.iStep.Buffer.Points = step;
					// update model for another optimization.
					int count = step * ((this.GetMode().Locus == Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.SingleLocus)
						 ? 1 : 2);
					// count follows the same rule as SetTriggerCount. With a step of 100, a
					// SingleLocus mode gives 100 and any other Locus gives 200.
					this.interlaced.tac.Buffer.Count = count;
					// update model for another optimization.
					this.interlaced.ttc.Buffer.Count = count;
					// update model for another optimization.
					CommandsAddMcws(commands, interlaced);
					// Reports the reduced count rather than the one held in mcws.
					NotifyTriggerCountChanged(count);
				}
			}
		}

		/// <summary>
		/// Returns true only when every mcws command that CommandsAddMcws would send is marked
		/// Cached, with the point command chosen by outpMode. Only Voltage checks vStep; every
		/// other output mode, including CompliantVoltage, checks iStep.
		/// </summary>
		protected override bool TestSettingStillness()
		{
			// Should be called when interlacing.Count >= 2
			if (this.outpMode == SmuOutputMode.Voltage)
			{
				return this.mcws.trigContOn.Cached && this.mcws.aac.Cached && this.mcws.atc.Cached
					 && this.mcws.tac.Cached && this.mcws.ttc.Cached && this.mcws.mode.Cached && this
					.mcws.spacing.Cached && this.mcws.vStep.Cached;
			}
			else
			{
				return this.mcws.trigContOn.Cached && this.mcws.aac.Cached && this.mcws.atc.Cached
					 && this.mcws.tac.Cached && this.mcws.ttc.Cached && this.mcws.mode.Cached && this
					.mcws.spacing.Cached && this.mcws.iStep.Cached;
			}
		}

		protected override SweepMode GetMode()
		{
			return mcws.mode.Buffer.Mode;
		}

		/// <summary>
		/// mode and spacing always receive the same value. The surrogate is told before
		/// SetTriggerCount runs, and the new trigger count then follows the new Locus.
		/// </summary>
		protected override void SetMode(SweepMode value)
		{
			mcws.mode.Buffer.Mode = value;
			mcws.spacing.Buffer.Mode = value;
			surrogate.ActForSweepModeChange();
			SetTriggerCount();
		}

		protected override SweepPolarity GetPolarity()
		{
			return polarity;
		}

		/// <summary>
		/// Stores the polarity and rebuilds duplex from it, then recreates the indexer with its
		/// current count. interlaced is reseeded from mcws with each mcws cache cleared, as
		/// SetInterlacingCount also does.
		/// </summary>
		protected override void SetPolarity(SweepPolarity value)
		{
			this.duplex = CreateDuplex(this.polarity = value);
			this.indexer = CreateIndexer(indexer.Count);
			this.interlaced = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
			this.interlaced.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
				>(mcws.trigContOn.ClearCache());
			this.interlaced.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
				>(mcws.aac.ClearCache());
			this.interlaced.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
				>(mcws.atc.ClearCache());
			this.interlaced.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
				>(mcws.tac.ClearCache());
			this.interlaced.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
				>(mcws.ttc.ClearCache());
			this.interlaced.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
				>(mcws.mode.ClearCache());
			this.interlaced.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
				>(mcws.spacing.ClearCache());
			this.interlaced.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
				>(mcws.vStep.ClearCache());
			this.interlaced.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
				>(mcws.iStep.ClearCache());
		}

		/// <summary>
		/// SetStepCount writes both vStep and iStep, so reading vStep gives the point count for
		/// either output mode.
		/// </summary>
		protected override int GetStepCount()
		{
			return mcws.vStep.Buffer.Points;
		}

		protected override void SetStepCount(int value)
		{
			// Clipped into 1 to 2500, so 0 becomes 1 and 3000 becomes 2500.
			mcws.vStep.Buffer.Points = (mcws.iStep.Buffer.Points = InstrumentalSetting.Clip(value, 1, 2500));
			SetTriggerCount();
		}

		/// <summary>
		/// Recomputes both trigger counts from the current step count and mode. For example, 101
		/// points give 101 for a SingleLocus mode and 202 otherwise. SetStepCount and SetMode both
		/// call this, so the counts keep pace with those settings.
		/// </summary>
		private void SetTriggerCount()
		{
			int count = GetStepCount() * ((GetMode().Locus == Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.SingleLocus)
				 ? 1 : 2);
			mcws.tac.Buffer.Count = count;
			mcws.ttc.Buffer.Count = count;
			NotifyTriggerCountChanged(count);
		}

		/// <summary>
		/// Only stores the mode. It decides which point command CommandsAddMcws sends and which one
		/// TestSettingStillness checks.
		/// </summary>
		protected override void SetIVOutputMode(SmuOutputMode value)
		{
			this.outpMode = value;
		}

		protected override void SetChNumInfo(Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Channel
			 value)
		{
			// Points every mcws buffer at the same channel; the trigContOn buffer is reached
			// through a cast to SourFuncTrigCont. Only mcws is changed here.
			mcws.mode.Buffer.Channel = mcws.spacing.Buffer.Channel = mcws.vStep.Buffer.Channel
				 = mcws.iStep.Buffer.Channel = ((SourFuncTrigCont)mcws.trigContOn.Buffer).Channel
				 = mcws.aac.Buffer.Channel = mcws.atc.Buffer.Channel = mcws.tac.Buffer.Channel = 
				mcws.ttc.Buffer.Channel = value;
		}

		protected override IIndexer GetInterlacing()
		{
			return indexer;
		}

		protected override void SetInterlacingCount(int value)
		{
			// The count is clipped into the traits' MinValue to MaxValue. duplex is rebuilt from
			// the unchanged polarity, and interlaced is reseeded from cache-cleared mcws commands.
			this.indexer = CreateIndexer(InstrumentalSetting.Clip(value, InterlacingCountTraits.MinValue, InterlacingCountTraits.MaxValue));
			this.duplex = CreateDuplex(this.polarity);
			this.interlaced = new SmuPrimaryStaircaseSweepCommonSetting.McwsParam();
			this.interlaced.trigContOn = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourFuncTrigContOn
				>(mcws.trigContOn.ClearCache());
			this.interlaced.aac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmAcqCoun
				>(mcws.aac.ClearCache());
			this.interlaced.atc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.ArmTranCoun
				>(mcws.atc.ClearCache());
			this.interlaced.tac = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigAcqCoun
				>(mcws.tac.ClearCache());
			this.interlaced.ttc = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.TrigTranCoun
				>(mcws.ttc.ClearCache());
			this.interlaced.mode = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSta
				>(mcws.mode.ClearCache());
			this.interlaced.spacing = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourSweSpac
				>(mcws.spacing.ClearCache());
			this.interlaced.vStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourVoltPoin
				>(mcws.vStep.ClearCache());
			this.interlaced.iStep = new Command<Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SourCurrPoin
				>(mcws.iStep.ClearCache());
		}

		protected override IIndexer GetDuplex()
		{
			return duplex;
		}

		/// <summary>
		/// The commands the setters write. CollectSetting sends them directly when not interlacing.
		/// </summary>
		private SmuPrimaryStaircaseSweepCommonSetting.McwsParam mcws;

		/// <summary>
		/// Copy of mcws that is sent during interlaced passes. Passes after the first overwrite its
		/// point and count buffers.
		/// </summary>
		private SmuPrimaryStaircaseSweepCommonSetting.McwsParam interlaced;

		/// <summary>
		/// Chooses between vStep and iStep. Starts as Voltage.
		/// </summary>
		private SmuOutputMode outpMode;

		private SweepPolarity polarity;

		/// <summary>
		/// Its Count and Index choose the CollectSetting path.
		/// </summary>
		private IIndexer indexer;

		private IIndexer duplex;

		/// <summary>
		/// Told of each mode change by SetMode.
		/// </summary>
		private ISmuSweepModeSurrogate surrogate;
	}
}
