using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Reads a datum by its name.
  /// </summary>
  public class DescriptorParser : IParser<IDescriptor>
  {
    public IDescriptor Parse(string value)
    {
      return new DatumDescriptor(value);
    }
  }
}
