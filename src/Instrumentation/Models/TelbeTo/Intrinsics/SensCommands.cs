namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :SENSe commands of a channel (slot 2 shown): compliance, measure ranging, aperture and measure wait.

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
}
