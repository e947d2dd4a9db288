using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface
{
  /// <summary>
  /// Names an SMU unit of the setup ("SMU1" …). The virtual descriptor stands for no unit.
  /// </summary>
  public class SmuDescriptor : ResourceDescriptor
  {
    private const string VirtualName = "";

    public SmuDescriptor(string name) : base(name) { }

    public static SmuDescriptor CreateVirtual()
    {
      return new SmuDescriptor(VirtualName);
    }

    public bool IsVirtual { get { return Name == VirtualName; } }
  }
}
