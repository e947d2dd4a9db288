namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
  /// <summary>
  /// Base of the channel commands whose parameter is a fixed word (ON, OFF, VOLT, DC, FIX, AINT, MIN, ...).
  /// </summary>
  public abstract class WordCommand : ScpiCommand
  {
    private readonly string header;
    private readonly string word;

    protected WordCommand(string header, string word)
    {
      this.header = header;
      this.word = word;
    }

    public override string Text => Render(header, word);
  }
}
