namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The trace of one secondary step: the samples taken so far in sweep order, and the scope they were taken in.
  /// </summary>
  public interface ITrace<TX, TY>
  {
    int StepIndex { get; }

    Range<TX, TY> Scoping { get; }

    Sample<TX, TY>[] Samples { get; }
  }
}
