using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The I-V tracer as a host sees it: its sweeps, bias channels and common settings, and direct sampling.
  /// </summary>
  public interface IIvTracer<TX, TY> : ITracer<TX, TY>
  {
    ISmuChannelConfiguration ChannelConfiguration { get; }

    ISmuPrimarySweepSetting PrimarySweep { get; }

    ISmuSecondarySweepSetting SecondarySweep { get; }

    ISmuBiasSetting Bias { get; }

    ISmuCommonSetting Common { get; }

    void EnableDirectSampling();

    void DisableDirectSampling();

    /// <summary>
    /// The direct-sampling traits image the host stored, saved and loaded with the settings.
    /// </summary>
    byte[] RecallDirectSamplingTraits();

    void StoreDirectSamplingTraits(byte[] image);

    /// <summary>
    /// Each arithmetic operation with the buffer of its results.
    /// </summary>
    IList<KeyValuePair<ArithmeticBinomialOperation, IArithmeticSamplerBuffer<TX, TY>>> QueryArithmeticSamplers();
  }
}
