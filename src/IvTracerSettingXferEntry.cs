namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The layout of the tracer's settings file: each entry's ToString() is its element name, and its properties
  /// are the entries inside it.
  /// </summary>
  public class IvTracerSettingXferEntry
  {
    public ArithmeticsEntry Arithmetics { get; } = new ArithmeticsEntry();
    public BiasEntry Bias { get; } = new BiasEntry();
    public PrimarySweepEntry Primary { get; } = new PrimarySweepEntry();
    public SecondarySweepEntry Secondary { get; } = new SecondarySweepEntry();
    public StepCommonEntry StepCommon { get; } = new StepCommonEntry();
    public PulseCommonEntry PulseCommon { get; } = new PulseCommonEntry();

    public override string ToString()
    {
      return "IvTracerSetting";
    }

    /// <summary>
    /// An entry named by the given name, or else by its type.
    /// </summary>
    public class Entry
    {
      private readonly string name;

      public Entry() { name = GetType().Name; }

      public Entry(string name) { this.name = name; }

      public override string ToString()
      {
        return name;
      }
    }

    /// <summary>
    /// The arithmetic operations, one item each.
    /// </summary>
    public class ArithmeticsEntry : Entry
    {
      public ArithmeticOperationEntry Operation { get; } = new ArithmeticOperationEntry();
    }

    public class ArithmeticOperationEntry : Entry
    {
      public Entry ID { get; } = new Entry(nameof(ID));
      public Entry Left { get; } = new Entry(nameof(Left));
      public Entry Operator { get; } = new Entry(nameof(Operator));
      public Entry Right { get; } = new Entry(nameof(Right));
      public Entry Enabled { get; } = new Entry(nameof(Enabled));
    }

    /// <summary>
    /// The bias channels, one item each.
    /// </summary>
    public class BiasEntry : Entry
    {
      public BiasChannelEntry Channel { get; } = new BiasChannelEntry();
    }

    public class BiasChannelEntry : Entry
    {
      public ConstantChannelEntry Constant { get; } = new ConstantChannelEntry();
      public PulseChannelEntry Pulse { get; } = new PulseChannelEntry();
    }

    public class ConstantChannelEntry : Entry
    {
      public Entry Source { get; } = new Entry(nameof(Source));
      public Entry Compliance { get; } = new Entry(nameof(Compliance));
      public Entry OutputVoltageComparison { get; } = new Entry(nameof(OutputVoltageComparison));
      public Entry LimitationByPolarity { get; } = new Entry(nameof(LimitationByPolarity));
    }

    public class PulseChannelEntry : Entry
    {
      public Entry PulseBase { get; } = new Entry(nameof(PulseBase));
      public Entry PulseDelay { get; } = new Entry(nameof(PulseDelay));
      public Entry PulseWidth { get; } = new Entry(nameof(PulseWidth));
    }

    public class PrimarySweepEntry : Entry
    {
      public PrimarySweepCommonEntry Common { get; } = new PrimarySweepCommonEntry();
      public PrimarySweepChannelEntry Channel { get; } = new PrimarySweepChannelEntry();
    }

    public class PrimarySweepCommonEntry : Entry
    {
      public Entry Mode { get; } = new Entry(nameof(Mode));
      public Entry Polarity { get; } = new Entry(nameof(Polarity));
      public Entry NumberOfSteps { get; } = new Entry(nameof(NumberOfSteps));
      public Entry Interlacing { get; } = new Entry(nameof(Interlacing));
      public Entry HoldTime { get; } = new Entry(nameof(HoldTime));
    }

    public class PrimarySweepChannelEntry : Entry
    {
      public SweepChannelEntry Sweep { get; } = new SweepChannelEntry();
      public PulseChannelEntry Pulse { get; } = new PulseChannelEntry();
    }

    public class SweepChannelEntry : Entry
    {
      public Entry Start { get; } = new Entry(nameof(Start));
      public Entry Stop { get; } = new Entry(nameof(Stop));
      public Entry Compliance { get; } = new Entry(nameof(Compliance));
      public Entry PowerCompliance { get; } = new Entry(nameof(PowerCompliance));
      public Entry OutputVoltageComparison { get; } = new Entry(nameof(OutputVoltageComparison));
      public Entry LimitationByPolarity { get; } = new Entry(nameof(LimitationByPolarity));
    }

    public class SecondarySweepEntry : Entry
    {
      public SecondarySweepCommonEntry Common { get; } = new SecondarySweepCommonEntry();
      public SecondarySweepChannelEntry Channel { get; } = new SecondarySweepChannelEntry();
    }

    public class SecondarySweepCommonEntry : Entry
    {
      public Entry NumberOfSteps { get; } = new Entry(nameof(NumberOfSteps));
      public Entry HoldTime { get; } = new Entry(nameof(HoldTime));
    }

    public class SecondarySweepChannelEntry : Entry
    {
      public SweepChannelEntry Sweep { get; } = new SweepChannelEntry();
      public PulseChannelEntry Pulse { get; } = new PulseChannelEntry();
    }

    public class StepCommonEntry : Entry
    {
      public Entry MeasurementTime { get; } = new Entry(nameof(MeasurementTime));
      public Entry StepTime { get; } = new Entry(nameof(StepTime));
    }

    public class PulseCommonEntry : Entry
    {
      public Entry MeasurementTime { get; } = new Entry(nameof(MeasurementTime));
      public Entry PulsePeriod { get; } = new Entry(nameof(PulsePeriod));
      public Entry MeasurementDelay { get; } = new Entry(nameof(MeasurementDelay));
    }
  }
}
