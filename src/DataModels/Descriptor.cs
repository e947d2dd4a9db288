namespace Agilent.B1500.DataModels
{
  /// <summary>
  /// A descriptor that is its name: two descriptors are equal when their names are.
  /// </summary>
  public class Descriptor : IDescriptor
  {
    private readonly string name;

    public Descriptor(string name)
    {
      this.name = name;
    }

    public string Name { get { return name; } }

    public override bool Equals(object obj)
    {
      IDescriptor x = obj as IDescriptor;
      return x != null && string.Equals(name, x.Name);
    }

    public override int GetHashCode()
    {
      return name == null ? 0 : name.GetHashCode();
    }

    public override string ToString()
    {
      return name;
    }
  }
}
