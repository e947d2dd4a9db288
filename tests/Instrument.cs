using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.TelbeTo;
using Agilent.B1500.Transport;
using TracerTest.Stubs;
using Xunit;

// The pulse-timing check table is one instance for the program, as it is for the host: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TracerTest.Tests
{
  /// <summary>
  /// A setup context over the stand-in instrument, as the example host builds it: two SMUs a frame, SMU1 and SMU2 in
  /// slots 1 and 2 of frame 0, SMU3 and SMU4 in slots 1 and 2 of frame 1, and so on.
  /// </summary>
  public class Instrument
  {
    public Instrument(int frames = 2)
    {
      // As in a program just started, the pulse-timing check table holds no channel yet.
      typeof(PulseTimingCheckParams).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      Mainframe = new Mainframe(frames);
      Context = new SetupContext(Mainframe.Frames.Select(x => new ControlUnitIO(x)),
        Enumerable.Range(0, frames * 2).Select(i => new Smu(Unit(i + 1), new Channel(i / 2, i % 2 + 1), new SmuTraits())));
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

    /// <summary>
    /// The last value the stand-in was sent for the header on SMU n's channel.
    /// </summary>
    public string Setting(int smu, string header)
    {
      Channel channel = Smu(smu).Channel;
      return Mainframe.Frames[channel.FrameIndex].Setting(channel.SlotNumber, header);
    }

    public static IQualifiedDouble Q(double x)
    {
      return new FullScaleQualifiedDouble(x);
    }

    /// <summary>
    /// The traces of one run, up to the empty trace that ends it.
    /// </summary>
    public static List<ITrace<double, double>> Run(ITracer<double, double> tracer, Action<ITrace<double, double>> each = null)
    {
      List<ITrace<double, double>> traces = new List<ITrace<double, double>>();
      for (ITrace<double, double> trace = tracer.Trace(); trace.Samples.Length > 0; trace = tracer.Trace())
      {
        traces.Add(trace);
        each?.Invoke(trace);
      }
      return traces;
    }

    /// <summary>
    /// What write writes, saved to a settings file and loaded back from it.
    /// </summary>
    public static XDocument Saved(Action<ISetWriter> write)
    {
      XmlSetWriter writer = new XmlSetWriter();
      write(writer);
      string path = Path.GetTempFileName();
      writer.Save(path);
      XDocument file = XDocument.Load(path);
      File.Delete(path);
      return file;
    }
  }
}
