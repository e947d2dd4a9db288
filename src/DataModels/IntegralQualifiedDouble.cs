namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A whole number (a count).
  /// </summary>
  public class IntegralQualifiedDouble : QualifiedDouble
  {
    public IntegralQualifiedDouble(int value) : base(value, 1) { }
  }
}
