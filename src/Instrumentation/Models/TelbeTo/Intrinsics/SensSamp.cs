namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :SENS:SAMP commands of a channel (slot 2 shown): a record of the channel's voltage and current against
  // time, taken on its trigger; :FETC:ARR:SAMP:VOLT|CURR? (@2) reads it back.

  /// <summary>:SENS2:SAMP:STAT ON|OFF: whether the channel records on its trigger</summary>
  public class SensSampStat : ScpiCommand { public bool State { get; set; } public override string Text => Render(":SENS:SAMP:STAT", State ? "ON" : "OFF"); }

  /// <summary>:SENS2:SAMP:DEL &lt;Delay&gt; (s): the first point's time after the trigger</summary>
  public class SensSampDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":SENS:SAMP:DEL", Delay); }

  /// <summary>:SENS2:SAMP:TIM &lt;Interval&gt; (s), :SENS2:SAMP:POIN &lt;Points&gt;</summary>
  public class SensSampTim : ScpiCommand { public double Interval { get; set; } public override string Text => Render(":SENS:SAMP:TIM", Interval); }
  public class SensSampPoin : ScpiCommand { public int Points { get; set; } public override string Text => Render(":SENS:SAMP:POIN", Points); }
}
