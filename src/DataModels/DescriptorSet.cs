using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A plain list of descriptors; it adds nothing to List beyond the IDescriptorSet interface.
  /// </summary>
  public class DescriptorSet : List<IDescriptor>, IDescriptorSet
  {
  }
}
