namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The repetition of whole sweeps: Count() is called each time a full sweep is done and tells whether the run
  /// is complete. Runs are one-shot, so the first count completes it.
  /// </summary>
  public class Circulation
  {
    private static readonly Circulation oneShot = new Circulation();

    private Circulation()
    {
    }

    public bool Completed { get { return true; } }

    public static Circulation Count()
    {
      return oneShot;
    }
  }
}
