namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A double with the qualification (resolution, scale) it was entered or measured with.
  /// </summary>
  public interface IQualifiedDouble
  {
    double Value { get; set; }
  }
}
