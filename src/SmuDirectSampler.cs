using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Samples one unit's voltage and current against time through its Monitor; the derived class tells which
  /// decoded side is the compliance side and which the force side.
  /// </summary>
  public abstract class SmuDirectSampler : ChannelSetting<Smu>, ISmuDirectSampler
  {
    private readonly List<Sample<IQualifiedDouble, IQualifiedDouble>> voltage = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
    private readonly List<Sample<IQualifiedDouble, IQualifiedDouble>> current = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();

    protected SmuDirectSampler(ISetupContext context, Smu smu)
      : base(context, smu)
    {
    }

    protected abstract DataFmtIEEE754Reader Monitor { get; }

    protected abstract void Sample(IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide, IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage, IList<Sample<IQualifiedDouble, IQualifiedDouble>> current);

    protected override void ConformToUnit(Smu unit)
    {
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
    }

    public bool Flush()
    {
      return false;
    }

    public void Feed()
    {
    }

    protected static ChannelDataDecoder CreateVmDataDecoder(Smu smu)
    {
      return smu.CreateVmDataDecoder(new DatumDescriptor(smu.Descriptor.Name));
    }

    protected static ChannelDataDecoder CreateImDataDecoder(Smu smu)
    {
      return smu.CreateImDataDecoder(new DatumDescriptor(smu.Descriptor.Name));
    }
  }
}
