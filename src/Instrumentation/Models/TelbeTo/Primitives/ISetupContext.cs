using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// What the host hands the tracer: the control unit of frame 0, those of all frames by index, and the SMUs
  /// installed.
  /// </summary>
  public interface ISetupContext
  {
    IControlUnitIO Cuio { get; }

    ControlUnitIOCollection Cuios { get; }

    IList<Smu> Smus { get; }

    /// <summary>
    /// The high-voltage status each setting published for its channel's port.
    /// </summary>
    IDictionary<ChannelUnitPort, bool> HighVoltagePorts { get; }

    /// <summary>
    /// The high-voltage indicator: lit while any port is at high voltage.
    /// </summary>
    bool HighVoltageLamp { get; set; }

    /// <summary>
    /// The integration time of the high-speed ADC, as the measurement setting in use keeps it.
    /// </summary>
    IntegTime HsAdcSetting { get; set; }
  }
}
