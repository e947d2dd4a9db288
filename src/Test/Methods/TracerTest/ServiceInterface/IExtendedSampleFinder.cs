namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// Looks at every sample of a step as it is read; Found tells that one was what it looks for.
  /// </summary>
  public interface IExtendedSampleFinder<T>
  {
    bool Found { get; }

    ExtendedSample<T> Find(ExtendedSample<T> sample);
  }
}
