namespace Agilent.B1500.Library
{
  /// <summary>
  /// The binding of a module to the instrument; only bindable ones may be used.
  /// </summary>
  public class ModuleBinding
  {
    public virtual bool IsBindable { get { return true; } }
  }
}
