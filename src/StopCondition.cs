/*
 * Holds a Range<TX, TY> stop range and contributes no commands. Explicit IStopCondition members
 * take the base class's sync lock, while the public members of the same names do the same work
 * without locking. A range counts as null when its Minimum equals its Maximum, and nullifying
 * replaces it with a new default Range.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public class StopCondition<TX, TY> : InstrumentalSetting, IStopCondition<TX, TY>
  {
    private Range<TX, TY> stopRange;

    public StopCondition(ISetupContext context)
      : base(context)
    {
      this.stopRange = new Range<TX, TY>();
    }

    bool IStopCondition<TX, TY>.IsNull
    {
      get { lock (sync) return IsNullStopRange; }
    }

    public bool IsNull
    {
      get { return IsNullStopRange; }
    }

    /// <summary>
    /// This is the only way to replace the range, because the public StopRange is read-only.
    /// </summary>
    Range<TX, TY> IStopCondition<TX, TY>.StopRange
    {
      get { lock (sync) return this.stopRange; }
      set { lock (sync) this.stopRange = value; }
    }

    public Range<TX, TY> StopRange
    {
      get { return this.stopRange; }
    }

    void IStopCondition<TX, TY>.Nullify()
    {
      lock (sync) NullifyStopRange();
    }

    public void Nullify()
    {
      NullifyStopRange();
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
    }

    private bool IsNullStopRange
    {
      get { return this.stopRange.Minimum.Equals(this.stopRange.Maximum); }
    }

    private void NullifyStopRange()
    {
      this.stopRange = new Range<TX, TY>();
    }
  }
}
