namespace Agilent.B1500.Instrumentation.Bus.ServiceInterface
{
  /// <summary>
  /// The connection to one control unit: text lines out, reply lines and binary blocks in.
  /// </summary>
  public interface IBus
  {
    void WriteLine(string line);

    /// <summary>
    /// Reads the next reply line; throws TimeoutException when none comes within the timeout.
    /// </summary>
    string ReadLine(int timeoutMs);

    /// <summary>
    /// Reads the next reply as a definite-length binary block, header included (#&lt;n&gt;&lt;len&gt;&lt;bytes&gt;);
    /// throws TimeoutException when none comes within the timeout.
    /// </summary>
    byte[] ReadBlock(int timeoutMs);

    /// <summary>
    /// Discards the replies not read yet.
    /// </summary>
    void Clear();
  }
}
