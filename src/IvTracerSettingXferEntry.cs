/*
 * Lays out the settings file as a tree of Entry objects: each entry's ToString() gives its element
 * name, fixed at construction, and its getter-only properties, built eagerly with it, are the
 * entries nested inside. A path such as Primary.Channel.Sweep.Start therefore always yields the
 * same chain of names. Section entries made with the parameterless constructor are named after
 * their class, suffix included, while leaf entries and SampleEntry take the nameof of the property
 * holding them, so property and element names can differ.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The layout of the tracer's settings file: each entry's ToString() is its element name, and its properties
  /// are the entries inside it.
  /// </summary>
  public class IvTracerSettingXferEntry
  {
    /// <summary>
    /// The element name comes from the type, so this section is written as ArithmeticsEntry, not
    /// Arithmetics; renaming the class renames the element.
    /// </summary>
    public ArithmeticsEntry Arithmetics { get; } = new ArithmeticsEntry();
    public ChannelEntry Channel { get; } = new ChannelEntry();
    public BiasEntry Bias { get; } = new BiasEntry();
    public PrimarySweepEntry Primary { get; } = new PrimarySweepEntry();
    public SecondarySweepEntry Secondary { get; } = new SecondarySweepEntry();
    public StepCommonEntry StepCommon { get; } = new StepCommonEntry();
    public PulseCommonEntry PulseCommon { get; } = new PulseCommonEntry();
    public ScopeEntry Scope { get; } = new ScopeEntry();
    public SamplingEntry Sampling { get; } = new SamplingEntry();
    public CommonEntry Common { get; } = new CommonEntry();

    /// <summary>
    /// The root does not derive from Entry, so this override alone supplies its element name.
    /// </summary>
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

      /// <summary>
      /// GetType() is the runtime type, so a subclass built this way is named after itself: new
      /// BiasChannelEntry() gives "BiasChannelEntry".
      /// </summary>
      public Entry() { name = GetType().Name; }

      /// <summary>
      /// Used for leaves with nameof(Property), so renaming the property renames the element; the
      /// name is stored as given, null included.
      /// </summary>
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
      /// <summary>
      /// Each leaf is a plain Entry with no children whose name repeats its property name, e.g. ID
      /// gives "ID".
      /// </summary>
      public Entry ID { get; } = new Entry(nameof(ID));
      public Entry Left { get; } = new Entry(nameof(Left));
      public Entry Operator { get; } = new Entry(nameof(Operator));
      public Entry Right { get; } = new Entry(nameof(Right));
      public Entry Enabled { get; } = new Entry(nameof(Enabled));
    }

    /// <summary>
    /// The channel configuration, one item per assignment.
    /// </summary>
    public class ChannelEntry : Entry
    {
      public AssignmentEntry Assignment { get; } = new AssignmentEntry();
    }

    public class AssignmentEntry : Entry
    {
      public Entry Unit { get; } = new Entry(nameof(Unit));
      public Entry VName { get; } = new Entry(nameof(VName));
      public Entry IName { get; } = new Entry(nameof(IName));
      public Entry Mode { get; } = new Entry(nameof(Mode));
      public Entry Function { get; } = new Entry(nameof(Function));
    }

    /// <summary>
    /// The bias channels, one item each.
    /// </summary>
    public class BiasEntry : Entry
    {
      /// <summary>
      /// The property is Channel, but the element name is BiasChannelEntry, taken from the type.
      /// </summary>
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
      /// <summary>
      /// This class is used under Bias, Primary and Secondary; each use is a separate instance with
      /// the same element name PulseChannelEntry and the same three leaves.
      /// </summary>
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
      /// <summary>
      /// Only the primary sweep carries Mode, Polarity and Interlacing; the secondary one has just
      /// a step count and hold time.
      /// </summary>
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
      /// <summary>
      /// Shared by both sweeps, so leaf names alone do not tell primary from secondary; only the
      /// enclosing path does.
      /// </summary>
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

    /// <summary>
    /// The measurement composite's own section.
    /// </summary>
    public class CommonEntry : Entry
    {
    }

    public class StepCommonEntry : Entry
    {
      /// <summary>
      /// MeasurementTime also appears in PulseCommonEntry; the parent element keeps the two apart.
      /// </summary>
      public Entry MeasurementTime { get; } = new Entry(nameof(MeasurementTime));
      public Entry StepTime { get; } = new Entry(nameof(StepTime));
    }

    public class PulseCommonEntry : Entry
    {
      public Entry MeasurementTime { get; } = new Entry(nameof(MeasurementTime));
      public Entry PulsePeriod { get; } = new Entry(nameof(PulsePeriod));
      public Entry MeasurementDelay { get; } = new Entry(nameof(MeasurementDelay));
    }

    /// <summary>
    /// The display scope: the data on X and Y, the range's corners and the units.
    /// </summary>
    public class ScopeEntry : Entry
    {
      /// <summary>
      /// SampleEntry has no parameterless constructor, so each use is named after its property
      /// (Datum, Minimum, Maximum, Unit) and holds an X and a Y leaf.
      /// </summary>
      public SampleEntry Datum { get; } = new SampleEntry(nameof(Datum));
      public SampleEntry Minimum { get; } = new SampleEntry(nameof(Minimum));
      public SampleEntry Maximum { get; } = new SampleEntry(nameof(Maximum));
      public SampleEntry Unit { get; } = new SampleEntry(nameof(Unit));
    }

    /// <summary>
    /// An X, Y pair.
    /// </summary>
    public class SampleEntry : Entry
    {
      /// <summary>
      /// The name is required, so one class serves the scope's four pairs under distinct element
      /// names.
      /// </summary>
      public SampleEntry(string name) : base(name) { }
      public Entry X { get; } = new Entry(nameof(X));
      public Entry Y { get; } = new Entry(nameof(Y));
    }

    /// <summary>
    /// The direct-sampling traits image, as Base64 text.
    /// </summary>
    public class SamplingEntry : Entry
    {
    }
  }
}
