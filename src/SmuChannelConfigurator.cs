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
    /// Applies the test options to the configuration.
    /// </summary>
    public void ApplyOption()
    {
      // The test options (ITracerTestOptions) name nothing to fit.
    }
  }
}
