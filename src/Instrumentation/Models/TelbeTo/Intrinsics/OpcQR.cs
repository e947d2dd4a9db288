using System;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// The reply of *OPC?: 1, operations complete.
  /// </summary>
  public class OpcQR
  {
    private OpcQR() { }

    public static OpcQR Parse(string reply)
    {
      if (reply == null || reply.Trim() != "1") throw new FormatException("Not a reply of *OPC?: " + reply);
      return new OpcQR();
    }
  }
}
