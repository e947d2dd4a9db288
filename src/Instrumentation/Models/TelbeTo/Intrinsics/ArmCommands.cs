namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  // The :ARM commands of a channel (slot 2 shown), for the transient (source) and acquire (measure) layers.

  /// <summary>:ARM2:TRAN|ACQ:COUN &lt;Count&gt; (default 1: one arm per sweep)</summary>
  public class ArmTranCoun : ScpiCommand { public int Count { get; set; } = 1; public override string Text => Render(":ARM:TRAN:COUN", Count); }
  public class ArmAcqCoun : ScpiCommand { public int Count { get; set; } = 1; public override string Text => Render(":ARM:ACQ:COUN", Count); }

  /// <summary>:ARM2:TRAN|ACQ:DEL &lt;Delay&gt; (s): the hold time</summary>
  public class ArmTranDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":ARM:TRAN:DEL", Delay); }
  public class ArmAcqDel : ScpiCommand { public double Delay { get; set; } public override string Text => Render(":ARM:ACQ:DEL", Delay); }

  /// <summary>:ARM2:TRAN|ACQ:SOUR AINT: the channel arms itself; EXT2: it is armed from the DIO pin 2</summary>
  public class ArmTranSourAint : WordCommand { public ArmTranSourAint() : base(":ARM:TRAN:SOUR", "AINT") { } }
  public class ArmAcqSourAint : WordCommand { public ArmAcqSourAint() : base(":ARM:ACQ:SOUR", "AINT") { } }
  public class ArmTranSourDio2 : WordCommand { public ArmTranSourDio2() : base(":ARM:TRAN:SOUR", "EXT2") { } }
  public class ArmAcqSourDio2 : WordCommand { public ArmAcqSourDio2() : base(":ARM:ACQ:SOUR", "EXT2") { } }
}
