namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// The unit of a datum axis.
  /// </summary>
  public enum PhysicalUnit
  {
    None,
    Volt,
    Ampere
  }
}
