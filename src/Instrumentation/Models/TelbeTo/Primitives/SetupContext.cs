using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives
{
  /// <summary>
  /// The setup context a host builds: the control units of the frames (frame 0 first) and the SMUs installed.
  /// </summary>
  public class SetupContext : ISetupContext
  {
    public SetupContext(IEnumerable<IControlUnitIO> units, IEnumerable<Smu> smus)
    {
      Cuios = new ControlUnitIOCollection(units);
      Smus = new List<Smu>(smus);
      HighVoltagePorts = new Dictionary<ChannelUnitPort, bool>();
    }

    public IControlUnitIO Cuio { get { return Cuios[0]; } }

    public ControlUnitIOCollection Cuios { get; private set; }

    public IList<Smu> Smus { get; private set; }

    public IDictionary<ChannelUnitPort, bool> HighVoltagePorts { get; private set; }

    public bool HighVoltageLamp { get; set; }

    public IntegTime HsAdcSetting { get; set; }
  }
}
