using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The arithmetic operations on the directly sampled waveforms, in the order they are evaluated, and the
  /// result buffers of the enabled ones from the last step.
  /// </summary>
  public class ArithmeticOperationSetting : InstrumentalSetting, IArithmeticOperationSetting
  {
    private readonly List<ArithmeticBinomialOperation> operations = new List<ArithmeticBinomialOperation>();
    private readonly HashSet<string> enableds = new HashSet<string>();
    private IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> samplers = new List<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>>();

    public ArithmeticOperationSetting(ISetupContext context)
      : base(context)
    {
    }

    public void Add(ArithmeticBinomialOperation operation)
    {
      lock (sync)
      {
        int index = operations.FindIndex(x => x.ID == operation.ID);
        if (index < 0) operations.Add(operation); else operations[index] = operation;
      }
    }

    public void Enable(string id, bool enabled)
    {
      lock (sync)
      {
        if (enabled) enableds.Add(id); else enableds.Remove(id);
      }
    }

    /// <summary>
    /// Renames the operand released to assigned in every operation.
    /// </summary>
    public void Rename(string released, string assigned)
    {
      lock (sync)
        foreach (ArithmeticBinomialOperation x in operations)
        {
          if (x.Left == released) x.Left = assigned;
          if (x.Right == released) x.Right = assigned;
        }
    }

    public int CountEnabled()
    {
      lock (sync) return EnumerateEnabled().Count();
    }

    /// <summary>
    /// The data names the enabled operations take as operands.
    /// </summary>
    public IList<string> EnumerateOperands()
    {
      lock (sync) return EnumerateEnabled().SelectMany(x => new[] { x.Left, x.Right }).Distinct().ToList();
    }

    /// <summary>
    /// Gives each enabled operation a fresh, empty result buffer and returns them; delay and duration (s), the
    /// sampling window, are taken as the caller passes them and not used.
    /// </summary>
    public IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> ResetSamplers(double delay, double duration)
    {
      lock (sync) return samplers = EnumerateEnabled().Select(x => new KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>(x, new ArithmeticSamplerBuffer())).ToList();
    }

    /// <summary>
    /// One stack per operation of the last ResetSamplers whose two operands are named in operands; its result is
    /// the operand named by its ID.
    /// </summary>
    public void Compose(IList<KeyValuePair<string, IArithmeticOperand>> operands, IList<IList<IArithmeticOperator>> stacks)
    {
      lock (sync)
      {
        foreach (ArithmeticBinomialOperation x in samplers.Select(x => x.Key))
        {
          IArithmeticOperand left = Find(operands, x.Left), right = Find(operands, x.Right);
          if (left != null && right != null) stacks.Add(new List<IArithmeticOperator> { new ArithmeticBinomial(x, left, right, Find(operands, x.ID)) });
        }
      }
    }

    public IList<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<double, double>>> GetSamplers()
    {
      lock (sync) return samplers.Select(x => new KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<double, double>>(x.Key, x.Value)).ToList();
    }

    /// <summary>
    /// Claims each axis whose datum is an operation's ID: its range is widened to the operation's last results, its
    /// unit is none.
    /// </summary>
    public bool Predicate(Sample<string, string> data, ref Range<double, double> range, ref Sample<PhysicalUnit, PhysicalUnit> unit)
    {
      lock (sync) return PredicateAxes(data, ref range, ref unit, PredicateAxis);
    }

    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.ArithmeticsEntry> xfer)
    {
      ICollectionReader items = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref items);
      IvTracerSettingXferEntry.ArithmeticOperationEntry entry = xfer.Entry.Operation;
      StringParser text = new StringParser();
      lock (sync)
      {
        operations.Clear();
        enableds.Clear();
        for (int i = 0; i < items.ItemCount; i++)
        {
          ISetReader item = null;
          items.Get(i, ref item);
          operations.Add(new ArithmeticBinomialOperation(item.Read(entry.ID, text), item.Read(entry.Left, text), item.Read(entry.Operator, text), item.Read(entry.Right, text)));
          if (bool.Parse(item.Read(entry.Enabled, text))) enableds.Add(operations[i].ID);
        }
      }
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.ArithmeticsEntry> xfer)
    {
      ICollectionWriter items = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref items);
      IvTracerSettingXferEntry.ArithmeticOperationEntry entry = xfer.Entry.Operation;
      StringTextizer text = new StringTextizer();
      lock (sync)
      {
        foreach (ArithmeticBinomialOperation x in operations)
        {
          ISetWriter item = null;
          items.Get(entry.ToString(), ref item);
          item.Write(entry.ID, text, x.ID);
          item.Write(entry.Left, text, x.Left);
          item.Write(entry.Operator, text, x.Operator);
          item.Write(entry.Right, text, x.Right);
          item.Write(entry.Enabled, text, enableds.Contains(x.ID).ToString());
        }
      }
    }

    protected override void CollectSetting(List<ICommandCache> commands)
    {
    }

    private IEnumerable<ArithmeticBinomialOperation> EnumerateEnabled()
    {
      return operations.Where(x => enableds.Contains(x.ID));
    }

    private bool PredicateAxis(string name, ref double minimum, ref double maximum, ref PhysicalUnit unit)
    {
      if (!operations.Any(x => x.ID == name)) return false;
      foreach (KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer> x in samplers.Where(x => x.Key.ID == name))
        foreach (Sample<double, double> sample in x.Value.Samples) Map(sample.Y, sample.Y, ref minimum, ref maximum);
      unit = PhysicalUnit.None;
      return true;
    }

    private static IArithmeticOperand Find(IList<KeyValuePair<string, IArithmeticOperand>> operands, string name)
    {
      return operands.FirstOrDefault(x => x.Key == name).Value;
    }
  }
}
