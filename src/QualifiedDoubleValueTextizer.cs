using System.Globalization;
using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Writes a qualified double's value so that it reads back exactly.
  /// </summary>
  public class QualifiedDoubleValueTextizer : ITextizer<IQualifiedDouble>
  {
    public string Textize(IQualifiedDouble value)
    {
      return value.Value.ToString("R", CultureInfo.InvariantCulture);
    }
  }
}
