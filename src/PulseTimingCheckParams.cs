/*
 * Holds one shared table of per-channel pulse settings, reached through Inst(). Entries 0 and 1
 * are the VAR1 and VAR2 channels and are never removed. Constant channels are appended from index
 * 2 and found by a slot code built from frame and slot. The frame/slot setters look up only
 * constant entries and forward to the index setters. A swap needs a fixed call order: SetSwapFlag,
 * then the index form of SetIsPulse saves a variable entry, then the frame/slot form writes it
 * into the matching constant position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
	public class PulseTimingCheckParams
	{
		// the structure for checking parameters
		private struct PulseTimingCheck
		{
			/// <summary>
			/// Frame*100 + slot from CheckFrameAndSlot, or -1 for an unassigned entry.
			/// </summary>
			public int slotCode;
			public bool bPulse;
			public bool bCurr;
			/// <summary>
			/// Start, stop and base are stored as magnitudes (start -5 becomes 5); compliance is
			/// stored with its sign.
			/// </summary>
			public double absStart;
			public double absStop;
			public double absPulseBase;
			public double compliance;
		}

		// selecting the parameters
		public enum ch : int
		{
			/// <summary>
			/// Values double as list indices; lookups treat any match above VAR2 as a constant
			/// channel.
			/// </summary>
			VAR1,
			VAR2
		};

		// list of PulseTimingCheck
		private List<PulseTimingCheck> pulseTimingChkPrms;
		/// <summary>
		/// While true, the frame/slot forms of SetStartValue, SetPulseBaseValue and
		/// SetPulseComplianceValue do nothing.
		/// </summary>
		private bool bChngConst2VAR2;
		/// <summary>
		/// Set by SetSwapFlag; cleared only by the frame/slot SetIsPulse once it writes swapTemp
		/// back.
		/// </summary>
		private bool bChSwap;
		private int iSwappedConst;
		/// <summary>
		/// Constant entry to receive swapTemp; -1, or any value up to 1, means nothing to restore.
		/// </summary>
		private int iConstIndex;
		private PulseTimingCheck swapTemp;
		private bool _isDisposed;


		// for singleton instance
		private static PulseTimingCheckParams _Instance = new PulseTimingCheckParams();
		/// <summary>
		/// All callers share this instance, so the list and swap state persist between calls.
		/// </summary>
		public static PulseTimingCheckParams Inst()
		{
			if (_Instance == null)
			{
				_Instance = new PulseTimingCheckParams();
			}
			return _Instance;
		}


		// private constructor only called in creating instance
		private PulseTimingCheckParams()
		{
			pulseTimingChkPrms = new List<PulseTimingCheck>();
			pulseTimingChkPrms.Add(GetInitialParamSet()); // the length of list is at least 2 after being initialized.
			pulseTimingChkPrms.Add(GetInitialParamSet());

			bChngConst2VAR2 = false;

			bChSwap = false;
			iSwappedConst = -1;
			iConstIndex = -1;

			swapTemp = GetInitialParamSet();
		}

		~PulseTimingCheckParams()
		{
			Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only sets _isDisposed; no method here checks it.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (_isDisposed)
			{
				return;
			}
			_isDisposed = true;
		}

		// ---------- setter functions---------- //

		public void AddConstCh(int iFrame, int iSlot)
		{
			PulseTimingCheck pulseTime;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			// A last match above index 1 is an existing constant entry, so the call returns; a
			// match only in VAR1 or VAR2 still appends.
			if (pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode) > (int)ch.VAR2)
			{
				// already existed
				return;
			}

			pulseTime = GetInitialParamSet();
			pulseTime.slotCode = slotCode;

			pulseTimingChkPrms.Add(pulseTime);
		}

		public void RemoveConstCh(int iIndex)
		{
			// iIndex counts constant channels from zero, so 0 removes list entry 2.
			if (!chNumCheck(iIndex + 2)) return;

			pulseTimingChkPrms.RemoveAt(iIndex + 2);
		}

		public void RemoveSwappedConstCh()
		{
			int index;

			// iSwappedConst : bSwap == true
			index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == iSwappedConst);

			// Only a constant entry is removed, but iSwappedConst is reset either way.
			if (index > (int)ch.VAR2)
			{
				pulseTimingChkPrms.RemoveAt(index);
			}

			iSwappedConst = -1;
		}

		public void SwapConstCh(int iIndex, int iFrame, int iSlot)
		{
			int index;
			PulseTimingCheck swappedParam;
			int slotCode;

			if (!chNumCheck(iIndex + 2)) return;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;


			// Whole entries are exchanged, values included; with entries 2:(101) and 3:(202),
			// SwapConstCh(0, 2, 2) leaves 2:(202) and 3:(101).
			if (pulseTimingChkPrms[iIndex + 2].slotCode == slotCode) return;		// nothing to be done

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2) return;  // frame change was failed

			// swap
			swappedParam = pulseTimingChkPrms[iIndex + 2];
			pulseTimingChkPrms[iIndex + 2] = pulseTimingChkPrms[index];
			pulseTimingChkPrms[index] = swappedParam;
		}

		/// <summary>
		/// A constant channel moved to another frame and slot keeps its entry, its place and its values under the new
		/// frame and slot.
		/// </summary>
		public void MoveConstCh(int iFrame, int iSlot, int iNewFrame, int iNewSlot)
		{
			int index;
			PulseTimingCheck pulseTime;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2) return;

			pulseTime = pulseTimingChkPrms[index];
			pulseTime.slotCode = CheckFrameAndSlot(iNewFrame, iNewSlot);
			pulseTimingChkPrms[index] = pulseTime;
		}

		public void RemoveVarCh(int iIndex)
		{
			if (!chNumCheck(iIndex)) return;

			// The entry is reset in place so constant channels keep their indices.
			pulseTimingChkPrms[iIndex] = GetInitialParamSet();
		}

		public void SetIsPulse(int iFrame, int iSlot, bool value)
		{
			int index;
			PulseTimingCheck pulseTime;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

            // A pending swap is finished first: the saved variable entry is copied into the
            // constant position found earlier.
            if (bChSwap && iConstIndex > (int)ch.VAR2)
			{
				pulseTimingChkPrms[iConstIndex] = swapTemp;
				bChSwap = false;
				iConstIndex = -1;
			}

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2)
			{
				return;
			}

			// clear const params
			ClearParams(index);

			pulseTime = pulseTimingChkPrms[index];
			pulseTime.bPulse = value;
			pulseTimingChkPrms[index] = pulseTime;
		}

		public void SetIsPulse(int iIndex, int iFrame, int iSlot, bool value)
		{
			PulseTimingCheck pulseTime;
			int slotCode;

			if (!chNumCheck(iIndex)) return;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			// During a swap, records which constant entry already uses this slot and saves this
			// variable entry's contents. The frame/slot overload later restores them into that
			// constant position.
			if (bChSwap)
			{
				iConstIndex = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode);

				if (iConstIndex > (int)ch.VAR2)
				{
					swapTemp = pulseTimingChkPrms[iIndex];
				}
			}

			ClearParams(iIndex);

			pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.bPulse = value;
			pulseTime.slotCode = slotCode;

			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetIsCurrent(int iFrame, int iSlot, bool value)
		{
			int index;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2)
			{
				return;
			}

			SetIsCurrent(index, value);
		}

		public void SetIsCurrent(int iIndex, bool value)
		{
			if (!chNumCheck(iIndex)) return;

			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.bCurr = value;
			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetStartValue(int iFrame, int iSlot, double value)
		{
			int index;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			if (bChngConst2VAR2) return;

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2)
			{
				return;
			}

			SetStartValue(index, value);
		}

		public void SetStartValue(int iIndex, double value)
		{
			if (!chNumCheck(iIndex)) return;

			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.absStart = Math.Abs(value);
			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetStopValue(int iIndex, double value)
		{
			if (!chNumCheck(iIndex)) return;

			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.absStop = Math.Abs(value);
			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetPulseBaseValue(int iFrame, int iSlot, double value)
		{
			int index;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			if (bChngConst2VAR2) return;

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2)
			{
				return;
			}

			SetPulseBaseValue(index, value);
		}

		public void SetPulseBaseValue(int iIndex, double value)
		{
			if (!chNumCheck(iIndex)) return;

			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.absPulseBase = Math.Abs(value);
			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetPulseComplianceValue(int iFrame, int iSlot, double value)
		{
			int index;
			int slotCode;

			slotCode = CheckFrameAndSlot(iFrame, iSlot);
			if (slotCode < 0) return;

			if (bChngConst2VAR2) return;

			if ((index = pulseTimingChkPrms.FindLastIndex(x => x.slotCode == slotCode)) <= (int)ch.VAR2)
			{
				return;
			}

			SetPulseComplianceValue(index, value);
		}

		public void SetPulseComplianceValue(int iIndex, double value)
		{
			if (!chNumCheck(iIndex)) return;

			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];
			pulseTime.compliance = value;
			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		public void SetSwapFlag()
		{
			bChSwap = true;
		}

		public void SetChangeConstToVar2(bool value)
		{
			bChngConst2VAR2 = value;
		}

		public void SetSwappedConstSlot(int iCh)
		{
			// iCh is a raw list index (constants from 2) and is not range-checked here.
			iSwappedConst = pulseTimingChkPrms[iCh].slotCode;
		}

		// ---------- getter functions---------- //

		public bool GetIsSecondaryPulse()
		{
			return pulseTimingChkPrms[(int)ch.VAR2].bPulse;
		}

		public bool GetIsCurrent(int iIndex)
		{
			if (!chNumCheck(iIndex)) return false;

			return pulseTimingChkPrms[iIndex].bCurr;
		}

		public double GetPulseComplianceValue(int iIndex)
		{
			if (!chNumCheck(iIndex)) return 0;

			return pulseTimingChkPrms[iIndex].compliance;
		}

		public double GetAbsMaxPulseSourceValue(int iIndex)
		{
			double max = 0;

			// Bad index or non-pulsed entry gives 0; otherwise the largest magnitude, e.g. start
			// 5, stop 2, base 1 give 5.
			if (!chNumCheck(iIndex) || !pulseTimingChkPrms[iIndex].bPulse)
			{
				return 0;
			}

			max = Math.Max(pulseTimingChkPrms[iIndex].absStart, pulseTimingChkPrms[iIndex].absStop);
			max = Math.Max(pulseTimingChkPrms[iIndex].absPulseBase, max);

			return max;
		}

		// ---------- private functions ---------- //
		private void ClearParams(int iIndex)
		{
			// slotCode and bPulse are kept.
			PulseTimingCheck pulseTime = pulseTimingChkPrms[iIndex];

			pulseTime.bCurr = false;
			pulseTime.absStart = 0;
			pulseTime.absStop = 0;
			pulseTime.absPulseBase = 0;
			pulseTime.compliance = 0;

			pulseTimingChkPrms[iIndex] = pulseTime;
		}

		private PulseTimingCheck GetInitialParamSet()
		{
			PulseTimingCheck pulseTime;

			// -1 matches no valid code, since valid codes start at 1.
			pulseTime.slotCode = -1;
			pulseTime.bCurr = false;
			pulseTime.bPulse = false;
			pulseTime.absStart = 0;
			pulseTime.absStop = 0;
			pulseTime.absPulseBase = 0;
			pulseTime.compliance = 0;

			return pulseTime;
		}

		private bool chNumCheck(int ch)
		{
			if (ch >= 0 && ch < pulseTimingChkPrms.Count)
			{
				return true;
			}

			return false;
		}

		private int CheckFrameAndSlot(int iFrame, int iSlot)
		{
			int slotCode = -1;

			if (iFrame >= 0 && iFrame < 4 &&
				(iSlot == 1 || iSlot == 2))
			{
				// Frame 2, slot 1 gives 201; frame 4 or slot 3 gives -1.
				slotCode = iFrame * 100 + iSlot;
			}

			return slotCode;
		}
	}
}
