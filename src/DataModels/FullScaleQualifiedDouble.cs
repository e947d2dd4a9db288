namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A value kept at full precision.
  /// </summary>
  public class FullScaleQualifiedDouble : QualifiedDouble
  {
    public FullScaleQualifiedDouble(double value) : base(value, 0) { }
  }
}
