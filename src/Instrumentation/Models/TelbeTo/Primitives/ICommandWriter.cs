/*
 * Sends one command's text; IControlUnitIO extends this interface.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  public interface ICommandWriter
  {
    void Write(ICommand command);
  }
}
