namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The arithmetic's current time (or other X), shared by all its operands.
  /// </summary>
  public class ArithmeticVariableIndexer<T>
  {
    public ArithmeticVariableIndexer(T index)
    {
      Index = index;
    }

    public T Index { get; set; }
  }
}
