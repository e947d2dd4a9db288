using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Forces values into the polarity a channel is limited to: a value of the other sign becomes 0.
  /// </summary>
  public class PolarityFilter : IPolarityFilter
  {
    public LimitationByPolarity LimitationByPolarity { get; set; }

    public IQualifiedDouble Clip(IQualifiedDouble value)
    {
      bool off = LimitationByPolarity == LimitationByPolarity.Positive ? value.Value < 0 : LimitationByPolarity == LimitationByPolarity.Negative && value.Value > 0;
      return off ? new QualifiedDouble(0, value.Resolution) : value;
    }

    public IQualifiedDouble[] Clip(IQualifiedDouble[] values)
    {
      return Array.ConvertAll(values, Clip);
    }
  }
}
