using System.Globalization;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// An instrument error number as :SYST:ERR? replies give it (-113,"Undefined header"); the default, 0, is no error.
  /// </summary>
  public struct ErrorCode
  {
    public ErrorCode(int code)
    {
      Code = code;
    }

    public int Code { get; private set; }

    public static ErrorCode Parse(string reply)
    {
      return new ErrorCode(int.Parse(reply.Split(',')[0], CultureInfo.InvariantCulture));
    }
  }
}
