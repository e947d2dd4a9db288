namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A double with the resolution it was entered or measured with (0: unrounded).
  /// </summary>
  public interface IQualifiedDouble
  {
    double Value { get; set; }

    double Resolution { get; }
  }
}
