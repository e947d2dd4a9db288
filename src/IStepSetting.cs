namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// The number of steps and the present step.
  /// </summary>
  public interface IStepSetting
  {
    int StepCount { get; }
    int StepIndex { get; }
  }
}
