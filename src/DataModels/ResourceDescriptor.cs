namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A named instrument resource, such as a unit installed in a slot.
  /// </summary>
  public class ResourceDescriptor : Descriptor
  {
    public ResourceDescriptor(string name) : base(name) { }
  }
}
