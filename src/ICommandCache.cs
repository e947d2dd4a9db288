/*
 * Command holder contract: a Cached flag and a Cache method returning the command.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ICommandCache
  {
    bool Cached { get;}

    ICommand Cache();
  }
}
