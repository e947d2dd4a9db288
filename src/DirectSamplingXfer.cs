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
      IElementReader<byte[]> image = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref image);
      traits = image.Read(new Base64Parser());
    }

    public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SamplingEntry> xfer, byte[] traits)
    {
      IElementWriter<byte[]> image = null;
      xfer.IO.Get(xfer.Entry.ToString(), ref image);
      image.Write(new Base64Textizer(), traits);
    }
  }
}
