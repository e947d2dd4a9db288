/*
 * Configuration-level callbacks: an Aligned flag and Align, which takes an order as a
 * SmuDescriptor list. The rest react to swaps of unit, data name, mode or function, to insertion
 * at an index, to removal, and to movement from one index to another.
 */
using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuChannelConfigurationSurrogate
  {
    bool Aligned { get; }

    void Align(List<SmuDescriptor> order);

    void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);

    void ActForDataNameSwap(string assigned, string released);

    void ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released);

    void ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released);

    /// <summary>
    /// Overload that takes the replaced assignment itself instead of the released function.
    /// </summary>
    void ActForFunctionSwap(SmuChannelAssignment assigned, SmuChannelAssignment replaced);

    void ActForInsertion(int index, SmuChannelAssignment added);

    void ActForRemoval(SmuChannelAssignment removed);

    void ActForMovement(int from, int to);
  }
}
