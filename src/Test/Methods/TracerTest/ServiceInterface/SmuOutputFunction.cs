namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// A channel's role: primary sweep (Staircase), secondary sweep (Sweep) or bias (Vforce).
  /// </summary>
  public enum SmuOutputFunction
  {
    Staircase,
    Sweep,
    Vforce
  }
}
