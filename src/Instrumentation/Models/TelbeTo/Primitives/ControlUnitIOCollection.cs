using System.Collections.Generic;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The control units of the frames, indexed by frame.
  /// </summary>
  public class ControlUnitIOCollection : List<IControlUnitIO>
  {
    public ControlUnitIOCollection(IEnumerable<IControlUnitIO> units) : base(units) { }

    public void ClearAllBuffers()
    {
      foreach (IControlUnitIO x in this) x.ClearBuffer();
    }
  }
}
