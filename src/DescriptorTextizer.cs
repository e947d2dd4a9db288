using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Writes a descriptor as its name.
  /// </summary>
  public class DescriptorTextizer : ITextizer<IDescriptor>
  {
    public string Textize(IDescriptor value)
    {
      return value.Name;
    }
  }
}
