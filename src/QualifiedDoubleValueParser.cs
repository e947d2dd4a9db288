using System.Globalization;
using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Reads a qualified double's value; the setting it goes to qualifies it.
  /// </summary>
  public class QualifiedDoubleValueParser : IParser<IQualifiedDouble>
  {
    public IQualifiedDouble Parse(string value)
    {
      return new FullScaleQualifiedDouble(double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));
    }
  }
}
