using System.Collections.Generic;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// An operation's evaluation: its result operand gets its operator applied to its two operands.
  /// </summary>
  public class ArithmeticBinomial : IArithmeticOperator
  {
    private readonly ArithmeticBinomialOperation operation;
    private readonly IArithmeticOperand left;
    private readonly IArithmeticOperand right;
    private readonly IArithmeticOperand result;

    public ArithmeticBinomial(ArithmeticBinomialOperation operation, IArithmeticOperand left, IArithmeticOperand right, IArithmeticOperand result)
    {
      this.operation = operation;
      this.left = left;
      this.right = right;
      this.result = result;
    }

    public void Operate()
    {
      result.Value = operation.Apply(left.Value, right.Value);
    }

    /// <summary>
    /// Runs every stack in order, so an operation may read the result an earlier one wrote at this time.
    /// </summary>
    public static void Operate(IList<IList<IArithmeticOperator>> stacks)
    {
      foreach (IList<IArithmeticOperator> stack in stacks)
        foreach (IArithmeticOperator x in stack) x.Operate();
    }
  }
}
