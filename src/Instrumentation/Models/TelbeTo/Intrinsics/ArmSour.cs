namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>:ARM&lt;n&gt;:TRAN:SOUR AINT — the channel's source arms itself.</summary>
  public class ArmTranSourAint : ScpiCommand
  {
    public override string Text { get { return ":ARM" + Suffix + ":TRAN:SOUR AINT"; } }
  }

  /// <summary>:ARM&lt;n&gt;:ACQ:SOUR AINT — the channel's measurement arms itself.</summary>
  public class ArmAcqSourAint : ScpiCommand
  {
    public override string Text { get { return ":ARM" + Suffix + ":ACQ:SOUR AINT"; } }
  }

  /// <summary>:ARM&lt;n&gt;:TRAN:SOUR EXT2 — the channel's source is armed from the DIO pin 2.</summary>
  public class ArmTranSourDio2 : ScpiCommand
  {
    public override string Text { get { return ":ARM" + Suffix + ":TRAN:SOUR EXT2"; } }
  }

  /// <summary>:ARM&lt;n&gt;:ACQ:SOUR EXT2 — the channel's measurement is armed from the DIO pin 2.</summary>
  public class ArmAcqSourDio2 : ScpiCommand
  {
    public override string Text { get { return ":ARM" + Suffix + ":ACQ:SOUR EXT2"; } }
  }
}
