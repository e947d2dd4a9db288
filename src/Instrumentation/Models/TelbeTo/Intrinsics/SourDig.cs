namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// :SOUR:DIG:EXT&lt;n&gt;:FUNC &lt;function&gt; — what the DIO pin n of the frame does.
  /// </summary>
  public abstract class SourDigExtFunc : ScpiCommand
  {
    private readonly string function;

    protected SourDigExtFunc(int pin, string function)
    {
      Pin = pin;
      this.function = function;
    }

    public int Pin { get; private set; }

    public override string Text { get { return ":SOUR:DIG:EXT" + Pin + ":FUNC " + function; } }
  }

  /// <summary>The pin is a general-purpose digital I/O (the trigger output here).</summary>
  public class SourDigExtFuncDio : SourDigExtFunc
  {
    public SourDigExtFuncDio(int pin) : base(pin, "DIO") { }
  }

  /// <summary>The pin is a trigger input.</summary>
  public class SourDigExtFuncTinp : SourDigExtFunc
  {
    public SourDigExtFuncTinp(int pin) : base(pin, "TINP") { }
  }

  /// <summary>The pin is a plain digital input.</summary>
  public class SourDigExtFuncDinp : SourDigExtFunc
  {
    public SourDigExtFuncDinp(int pin) : base(pin, "DINP") { }
  }

  /// <summary>
  /// :SOUR:DIG:DATA &lt;bits&gt; — drives the pins set to DIO; bit 0 is pin 1.
  /// </summary>
  public class SourDigData : ScpiCommand
  {
    public SourDigData(int bits) { Bits = bits; }
    public int Bits { get; private set; }
    public override string Text { get { return ":SOUR:DIG:DATA " + Bits; } }
  }
}
