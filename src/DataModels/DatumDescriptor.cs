namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A named datum (a measured or forced data column such as "V1" or "I2").
  /// </summary>
  public class DatumDescriptor : Descriptor
  {
    public DatumDescriptor(string name) : base(name) { }
  }
}
