namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A named choice (a range, a mode, a unit) as the settings offer it.
  /// </summary>
  public interface IDescriptor
  {
    string Name { get; }
  }
}
