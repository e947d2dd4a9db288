namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>:TRIG&lt;n&gt;:TRAN:SOUR TIM — the channel's source steps on its timer.</summary>
  public class TrigTranSourTimer : ScpiCommand
  {
    public override string Text { get { return ":TRIG" + Suffix + ":TRAN:SOUR TIM"; } }
  }

  /// <summary>:TRIG&lt;n&gt;:ACQ:SOUR TIM — the channel measures on its timer.</summary>
  public class TrigAcqSourTimer : ScpiCommand
  {
    public override string Text { get { return ":TRIG" + Suffix + ":ACQ:SOUR TIM"; } }
  }
}
