namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :TRIGger commands of a channel (slot 2 shown), for the transient (source) and acquire (measure) layers.

  /// <summary>:TRIG2:TRAN|ACQ:COUN &lt;Count&gt; (default 1)</summary>
  public class TrigTranCoun : ScpiCommand { public int Count { get; set; } = 1; public override string Text => Render(":TRIG:TRAN:COUN", Count); }
  public class TrigAcqCoun : ScpiCommand { public int Count { get; set; } = 1; public override string Text => Render(":TRIG:ACQ:COUN", Count); }

  /// <summary>:TRIG2:TRAN|ACQ:DEL &lt;Delay&gt;, :TRIG2:TRAN|ACQ:TIM &lt;Period&gt; (s)</summary>
  public class TrigTranDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":TRIG:TRAN:DEL", Delay); }
  public class TrigAcqDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":TRIG:ACQ:DEL", Delay); }
  public class TrigTranTim : ScpiCommand { public double Period { get; set; } public override string Text => Render(":TRIG:TRAN:TIM", Period); }
  public class TrigAcqTim : ScpiCommand { public double Period { get; set; } public override string Text => Render(":TRIG:ACQ:TIM", Period); }

  /// <summary>:TRIG2:TRAN|ACQ:SOUR &lt;source&gt;; AINT: the automatic internal trigger, TIM: the channel's timer</summary>
  public abstract class TrigTranSour : WordCommand { protected TrigTranSour(string source) : base(":TRIG:TRAN:SOUR", source) { } }
  public class TrigTranSourAint : TrigTranSour { public TrigTranSourAint() : base("AINT") { } }
  public class TrigTranSourTimer : TrigTranSour { public TrigTranSourTimer() : base("TIM") { } }
  public abstract class TrigAcqSour : WordCommand { protected TrigAcqSour(string source) : base(":TRIG:ACQ:SOUR", source) { } }
  public class TrigAcqSourAint : TrigAcqSour { public TrigAcqSourAint() : base("AINT") { } }
  public class TrigAcqSourTimer : TrigAcqSour { public TrigAcqSourTimer() : base("TIM") { } }
}
