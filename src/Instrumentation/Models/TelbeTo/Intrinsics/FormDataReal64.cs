namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>:FORM:DATA REAL,64 — the frame answers data queries as blocks of 64-bit IEEE 754 doubles.</summary>
  public class FormDataReal64 : ScpiCommand
  {
    public override string Text { get { return ":FORM:DATA REAL,64"; } }
  }
}
