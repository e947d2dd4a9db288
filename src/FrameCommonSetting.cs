using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The frame-wide setting, written once per trace set-up: every frame answers its data as the 64-bit IEEE 754
  /// blocks that DataFmtIEEE754Reader decodes.
  /// </summary>
  public class FrameCommonSetting : InstrumentalSetting
  {
    private readonly List<Command<FormDataReal64>> formats = new List<Command<FormDataReal64>>();

    public FrameCommonSetting(ISetupContext context)
      : base(context)
    {
      for (int i = 0; i < context.Cuios.Count; i++)
      {
        Command<FormDataReal64> format = new Command<FormDataReal64>();
        // The command addresses no slot; its channel only picks the frame's control unit.
        format.Buffer.Channel = new Channel(i, 0);
        formats.Add(format);
      }
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
      commands.AddRange(formats);
    }
  }
}
