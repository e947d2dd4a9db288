namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// One instrument command: the channel it addresses (its frame picks the control unit) and its SCPI text.
  /// </summary>
  public interface ICommand
  {
    Channel Channel { get; }

    string Text { get; }
  }
}
