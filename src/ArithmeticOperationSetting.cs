using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The arithmetic operations on the directly sampled waveforms.
  /// </summary>
  public class ArithmeticOperationSetting : InstrumentalSetting
  {
    public ArithmeticOperationSetting(ISetupContext context)
      : base(context)
    {
    }

    /// <summary>
    /// The data names the enabled operations take as operands.
    /// </summary>
    public IList<string> EnumerateOperands()
    {
      return new List<string>();
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
    }
  }
}
