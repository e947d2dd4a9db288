using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The ordered list of the units taking part in the trace, each with its data names, output mode and function.
  /// An assignment's own changes are made on it.
  /// </summary>
  public interface ISmuChannelConfiguration
  {
    SmuChannelAssignment this[int index] { get; }

    SmuChannelAssignment Insert(int index, SmuDescriptor unit, string vName, string iName, SmuOutputMode mode, SmuOutputFunction function);

    void RemoveAt(int index);

    void Move(int from, int to);
  }
}
