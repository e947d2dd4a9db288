using System;
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// ID = Left Operator Right, the operands named by data names (V1, I1) or by the IDs of other operations;
  /// the operator is one of + - * /.
  /// </summary>
  public class ArithmeticBinomialOperation
  {
    private static readonly Dictionary<string, Func<double, double, double>> operators = new Dictionary<string, Func<double, double, double>>
    {
      { "+", (a, b) => a + b }, { "-", (a, b) => a - b }, { "*", (a, b) => a * b }, { "/", (a, b) => a / b }
    };

    public ArithmeticBinomialOperation(string id, string left, string @operator, string right)
    {
      ID = id;
      Left = left;
      Operator = @operator;
      Right = right;
    }

    public string ID { get; private set; }
    public string Left { get; internal set; }
    public string Operator { get; private set; }
    public string Right { get; internal set; }

    public double Apply(double left, double right)
    {
      return operators[Operator](left, right);
    }
  }
}
