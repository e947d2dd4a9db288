namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The order in which a channel is output.
  /// </summary>
  public interface IOutputOrderPredicate
  {
    int OutputOrder { get; set; }
  }
}
