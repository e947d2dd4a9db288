using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  /// <summary>
  /// Saves and loads the direct-sampling traits image, which the tracer keeps for the host without reading it.
  /// </summary>
  public class DirectSamplingXfer
  {
    public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SamplingEntry> xfer, ref byte[] traits)
    {
      traits = xfer.IO.Read(xfer.Entry, new Base64Parser());
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SamplingEntry> xfer, byte[] traits)
    {
      xfer.IO.Write(xfer.Entry, new Base64Textizer(), traits);
    }
  }
}
