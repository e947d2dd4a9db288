using System.Linq;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Fits a loaded channel configuration to the setup it is used on.
  /// </summary>
  public class SmuChannelConfigurator
  {
    private readonly ISetupContext context;
    private readonly SmuChannelConfiguration configuration;

    public SmuChannelConfigurator(ISetupContext context, SmuChannelConfiguration configuration)
    {
      this.context = context;
      this.configuration = configuration;
    }

    /// <summary>
    /// Removes the assignments of units the context does not have.
    /// </summary>
    public void ApplyOption()
    {
      for (int i = configuration.Count - 1; i >= 0; i--)
        if (!context.Smus.Any(x => x.Descriptor.Equals(configuration[i].Unit))) configuration.RemoveAt(i);
    }
  }
}
