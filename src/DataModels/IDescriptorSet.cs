using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// The descriptors a setting offers, in order.
  /// </summary>
  public interface IDescriptorSet : IEnumerable<IDescriptor>
  {
  }
}
