namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :SENSe commands of a channel (slot 2 shown): compliance, measure ranging, aperture, measure wait,
  // trigger output and sampling.

  /// <summary>:SENS2:CURR|VOLT:PROT &lt;Protection&gt;: the compliance</summary>
  public class SensCurrProt : ScpiCommand { public double Protection { get; set; } public override string Text => Render(":SENS:CURR:PROT", Protection); }
  public class SensVoltProt : ScpiCommand { public double Protection { get; set; } public override string Text => Render(":SENS:VOLT:PROT", Protection); }

  /// <summary>:SENS2:CURR|VOLT:RANG:AUTO OFF, then the fixed range :SENS2:CURR|VOLT:RANG:UPP &lt;Range&gt;</summary>
  public class SensCurrRangAutoOff : WordCommand { public SensCurrRangAutoOff() : base(":SENS:CURR:RANG:AUTO", "OFF") { } }
  public class SensVoltRangAutoOff : WordCommand { public SensVoltRangAutoOff() : base(":SENS:VOLT:RANG:AUTO", "OFF") { } }
  public class SensCurrRangUpp : ScpiCommand { public double Range { get; set; } public override string Text => Render(":SENS:CURR:RANG:UPP", Range); }
  public class SensVoltRangUpp : ScpiCommand { public double Range { get; set; } public override string Text => Render(":SENS:VOLT:RANG:UPP", Range); }

  /// <summary>:SENS2:VOLT:NPLC:AUTO OFF, :SENS2:VOLT:APER &lt;Time&gt; (s)</summary>
  public abstract class SensVoltNplcAuto : WordCommand { protected SensVoltNplcAuto(string state) : base(":SENS:VOLT:NPLC:AUTO", state) { } }
  public class SensVoltNplcAutoOff : SensVoltNplcAuto { public SensVoltNplcAutoOff() : base("OFF") { } }
  public class SensVoltAper : ScpiCommand { public double Time { get; set; } public override string Text => Render(":SENS:VOLT:APER", Time); }

  /// <summary>:SENS2:WAIT:STAT ON, :SENS2:WAIT:AUTO OFF, :SENS2:WAIT:OFFS 0</summary>
  public abstract class SensWaitStat : WordCommand { protected SensWaitStat(string state) : base(":SENS:WAIT:STAT", state) { } }
  public class SensWaitStatOn : SensWaitStat { public SensWaitStatOn() : base("ON") { } }
  public abstract class SensWaitAuto : WordCommand { protected SensWaitAuto(string state) : base(":SENS:WAIT:AUTO", state) { } }
  public class SensWaitAutoOff : SensWaitAuto { public SensWaitAutoOff() : base("OFF") { } }
  public class SensWaitOffs : WordCommand { public SensWaitOffs() : base(":SENS:WAIT:OFFS", "0") { } }

  /// <summary>:SENS2:TOUT:STAT OFF: the channel's measurement sends no trigger output</summary>
  public class SensToutStatOff : WordCommand { public SensToutStatOff() : base(":SENS:TOUT:STAT", "OFF") { } }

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
