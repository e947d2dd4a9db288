using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// One unit's place in the channel configuration: its unit, data names, output mode and function. Each change
  /// is handed to the surrogate with the value it replaced, and undone when the surrogate refuses it.
  /// </summary>
  public class SmuChannelAssignment
  {
    private readonly ISmuChannelAssignmentSurrogate surrogate;
    private SmuDescriptor unit;
    private string vName;
    private string iName;
    private SmuOutputMode mode;
    private SmuOutputFunction function;

    public SmuChannelAssignment(ISmuChannelAssignmentSurrogate surrogate, SmuDescriptor unit, string vName, string iName, SmuOutputMode mode, SmuOutputFunction function)
    {
      this.surrogate = surrogate;
      this.unit = unit;
      this.vName = vName;
      this.iName = iName;
      this.mode = mode;
      this.function = function;
    }

    public SmuDescriptor Unit { get { return unit; } set { Swap(ref unit, value, x => surrogate.ActForUnitSwap(this, x)); } }

    public string VName { get { return vName; } set { Swap(ref vName, value, x => surrogate.ActForVNameSwap(this, x)); } }

    public string IName { get { return iName; } set { Swap(ref iName, value, x => surrogate.ActForINameSwap(this, x)); } }

    public SmuOutputMode OutputMode { get { return mode; } set { Swap(ref mode, value, x => surrogate.ActForModeSwap(this, x)); } }

    public SmuOutputFunction Function { get { return function; } set { Swap(ref function, value, x => surrogate.ActForFunctionSwap(this, x)); } }

    /// <summary>
    /// Takes the function another assignment gave up to this one, which the surrogate is told of as a whole.
    /// </summary>
    internal void Conform(SmuOutputFunction value)
    {
      function = value;
    }

    private static void Swap<T>(ref T field, T value, Action<T> act)
    {
      T released = field;
      field = value;
      try
      {
        act(released);
      }
      catch
      {
        field = released;
        throw;
      }
    }
  }
}
