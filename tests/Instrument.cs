using System.Linq;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using TracerTest.Stubs;
using Xunit;

// The pulse-timing check table is one instance for the program, as it is for the host: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TracerTest.Tests
{
  /// <summary>
  /// A setup context over the stand-in instrument, as a host builds it: SMU1, SMU2 … in slots 1, 2 … of each
  /// frame in turn.
  /// </summary>
  public class Instrument
  {
    public Instrument(int frames = 1, int smusPerFrame = 4)
    {
      Mainframe = new Mainframe(frames);
      Context = new SetupContext(Mainframe.Frames.Select(x => new ControlUnitIO(x)),
        Enumerable.Range(0, frames * smusPerFrame).Select(i => new Smu(Unit(i + 1), new Channel(i / smusPerFrame, i % smusPerFrame + 1), new SmuTraits())));
    }

    public Mainframe Mainframe { get; private set; }

    public SetupContext Context { get; private set; }

    public static SmuDescriptor Unit(int number)
    {
      return new SmuDescriptor("SMU" + number);
    }

    public Smu Smu(int number)
    {
      return Context.Smus[number - 1];
    }
  }
}
