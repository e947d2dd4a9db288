/*
 * Callbacks that receive a SmuChannelAssignment together with what it gave up in a swap: the
 * previous unit, the VName or IName string, the output mode or the output function.
 */
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuChannelAssignmentSurrogate
  {
    void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);

    void ActForVNameSwap(SmuChannelAssignment assigned, string released);

    void ActForINameSwap(SmuChannelAssignment assigned, string released);

    void ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released);

    void ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released);
  }
}
