/*
 * Each class here is one :SOUR command buffer for a channel. Numeric classes render through
 * ScpiCommand.Render, which puts the channel's slot number after the first header node and appends
 * the value in invariant round-trip form. Word classes pass a fixed header and parameter word to
 * WordCommand. When wrapped in Command<T>, a buffer counts as cached only while its class, channel
 * and rendered text match the copy last marked as sent, so only changes that alter the text make
 * it uncached.
 */
namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :SOURce commands of a channel (slot 2 shown): output function, shape and trigger, voltage and current
  // levels, sweep, pulse timing, source wait and trigger output.

  /// <summary>:SOUR2:FUNC:MODE VOLT / CURR</summary>
  public class SourFuncModeVolt : WordCommand { public SourFuncModeVolt() : base(":SOUR:FUNC:MODE", "VOLT") { } }
  public class SourFuncModeCurr : WordCommand { public SourFuncModeCurr() : base(":SOUR:FUNC:MODE", "CURR") { } }

  /// <summary>:SOUR2:FUNC:SHAP DC / PULS</summary>
  public class SourFuncShapDC : WordCommand { public SourFuncShapDC() : base(":SOUR:FUNC:SHAP", "DC") { } }
  public class SourFuncShapPuls : WordCommand { public SourFuncShapPuls() : base(":SOUR:FUNC:SHAP", "PULS") { } }

  /// <summary>:SOUR2:FUNC:TRIG:CONT ON|OFF</summary>
  public abstract class SourFuncTrigCont : WordCommand { protected SourFuncTrigCont(string state) : base(":SOUR:FUNC:TRIG:CONT", state) { } }
  public class SourFuncTrigContOn : SourFuncTrigCont { public SourFuncTrigContOn() : base("ON") { } }

  /// <summary>:SOUR2:VOLT|CURR:MODE FIX / SWE</summary>
  public class SourVoltModeFix : WordCommand { public SourVoltModeFix() : base(":SOUR:VOLT:MODE", "FIX") { } }
  public class SourCurrModeFix : WordCommand { public SourCurrModeFix() : base(":SOUR:CURR:MODE", "FIX") { } }
  /// <summary>
  /// Sweep mode makes the channel step through the STAR, STOP and POIN values below, where FIX
  /// holds the IMM level.
  /// </summary>
  public class SourVoltModeSwe : WordCommand { public SourVoltModeSwe() : base(":SOUR:VOLT:MODE", "SWE") { } }
  public class SourCurrModeSwe : WordCommand { public SourCurrModeSwe() : base(":SOUR:CURR:MODE", "SWE") { } }

  /// <summary>:SOUR2:VOLT|CURR:RANG:AUTO ON, and its lower limit :SOUR2:VOLT|CURR:RANG:AUTO:LLIM MIN</summary>
  public class SourVoltRangAuto : WordCommand { public SourVoltRangAuto() : base(":SOUR:VOLT:RANG:AUTO", "ON") { } }
  public class SourCurrRangAuto : WordCommand { public SourCurrRangAuto() : base(":SOUR:CURR:RANG:AUTO", "ON") { } }
  /// <summary>
  /// MIN sets the lower limit of source autoranging to the smallest range, so autoranging may pick
  /// any range.
  /// </summary>
  public class SourVoltRangAutoLlimMin : WordCommand { public SourVoltRangAutoLlimMin() : base(":SOUR:VOLT:RANG:AUTO:LLIM", "MIN") { } }
  public class SourCurrRangAutoLlimMin : WordCommand { public SourCurrRangAutoLlimMin() : base(":SOUR:CURR:RANG:AUTO:LLIM", "MIN") { } }

  /// <summary>:SOUR2:VOLT|CURR:IMM &lt;Source&gt;: the immediate (DC or pulse base) level</summary>
  public class SourVoltImm : ScpiCommand { public double Source { get; set; } public override string Text => Render(":SOUR:VOLT:IMM", Source); }
  /// <summary>
  /// The level goes through Format, so Source = 0.5 on slot 3 renders as ":SOUR3:CURR:IMM 0.5".
  /// </summary>
  public class SourCurrImm : ScpiCommand { public double Source { get; set; } public override string Text => Render(":SOUR:CURR:IMM", Source); }

  /// <summary>:SOUR2:VOLT|CURR:TRIG &lt;Source&gt;: the level (pulse peak) output on a trigger</summary>
  public class SourVoltTrig : ScpiCommand { public double Source { get; set; } public override string Text => Render(":SOUR:VOLT:TRIG", Source); }
  /// <summary>
  /// IMM and TRIG are separate buffers, so base and peak levels of a pulse are cached and resent
  /// independently.
  /// </summary>
  public class SourCurrTrig : ScpiCommand { public double Source { get; set; } public override string Text => Render(":SOUR:CURR:TRIG", Source); }

  /// <summary>:SOUR2:VOLT|CURR:STAR &lt;Start&gt;, :SOUR2:VOLT|CURR:STOP &lt;Stop&gt;, :SOUR2:VOLT|CURR:POIN &lt;Points&gt;</summary>
  public class SourVoltStar : ScpiCommand { public double Start { get; set; } public override string Text => Render(":SOUR:VOLT:STAR", Start); }
  public class SourCurrStar : ScpiCommand { public double Start { get; set; } public override string Text => Render(":SOUR:CURR:STAR", Start); }
  public class SourVoltStop : ScpiCommand { public double Stop { get; set; } public override string Text => Render(":SOUR:VOLT:STOP", Stop); }
  public class SourCurrStop : ScpiCommand { public double Stop { get; set; } public override string Text => Render(":SOUR:CURR:STOP", Stop); }
  /// <summary>
  /// Points is an int and is converted to double for the Render(header, double) overload: Points =
  /// 11 on slot 2 gives ":SOUR2:VOLT:POIN 11".
  /// </summary>
  public class SourVoltPoin : ScpiCommand { public int Points { get; set; } public override string Text => Render(":SOUR:VOLT:POIN", Points); }
  public class SourCurrPoin : ScpiCommand { public int Points { get; set; } public override string Text => Render(":SOUR:CURR:POIN", Points); }

  /// <summary>:SOUR2:SWE:STA SING|DOUB: the sweep locus of the Mode</summary>
  public class SourSweSta : ScpiCommand
  {
    /// <summary>
    /// Any mode whose Locus is not SingleLocus renders DOUB, so DoubleLocus modes give DOUB.
    /// </summary>
    public SweepMode Mode { get; set; } = SweepMode.LinearSingle;
    public override string Text => Render(":SOUR:SWE:STA", Mode.Locus == SweepMode.SingleLocus ? "SING" : "DOUB");
  }

  /// <summary>:SOUR2:SWE:SPAC LIN|LOG: the spacing of the Mode</summary>
  public class SourSweSpac : ScpiCommand
  {
    /// <summary>
    /// Sweep spacing and locus share one SweepMode but are separate commands. Switching
    /// LinearSingle to LinearDouble changes only the SWE:STA text, so a cached SWE:SPAC buffer
    /// stays cached and is not resent.
    /// </summary>
    public SweepMode Mode { get; set; } = SweepMode.LinearSingle;
    /// <summary>
    /// The type test also matches LogDoubleSweepMode, since it derives from LogSweepMode; every
    /// other mode renders LIN.
    /// </summary>
    public override string Text => Render(":SOUR:SWE:SPAC", Mode is LogSweepMode ? "LOG" : "LIN");
  }

  /// <summary>:SOUR2:PULS:DEL &lt;Delay&gt;, :SOUR2:PULS:WIDT &lt;Width&gt; (s)</summary>
  public class SourPulsDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":SOUR:PULS:DEL", Delay); }
  /// <summary>
  /// Width is in seconds, like the SmuPulseTimingTraits limits: Width = 1e-3 renders as "0.001".
  /// </summary>
  public class SourPulsWidt : ScpiCommand { public double Width { get; set; } public override string Text => Render(":SOUR:PULS:WIDT", Width); }

  /// <summary>:SOUR2:WAIT:STAT ON, :SOUR2:WAIT:AUTO OFF, :SOUR2:WAIT:OFFS 0</summary>
  public abstract class SourWaitStat : WordCommand { protected SourWaitStat(string state) : base(":SOUR:WAIT:STAT", state) { } }
  /// <summary>
  /// The abstract base fixes the header; this subclass supplies only the ON word.
  /// </summary>
  public class SourWaitStatOn : SourWaitStat { public SourWaitStatOn() : base("ON") { } }
  public abstract class SourWaitAuto : WordCommand { protected SourWaitAuto(string state) : base(":SOUR:WAIT:AUTO", state) { } }
  public class SourWaitAutoOff : SourWaitAuto { public SourWaitAutoOff() : base("OFF") { } }
  /// <summary>
  /// The offset is sent as the fixed word "0", not through Format.
  /// </summary>
  public class SourWaitOffs : WordCommand { public SourWaitOffs() : base(":SOUR:WAIT:OFFS", "0") { } }

  /// <summary>:SOUR2:TOUT:STAT OFF: the channel's source sends no trigger output</summary>
  public class SourToutStatOff : WordCommand { public SourToutStatOff() : base(":SOUR:TOUT:STAT", "OFF") { } }
}
