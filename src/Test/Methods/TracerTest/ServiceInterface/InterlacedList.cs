using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
  /// <summary>
  /// The samples of one secondary step, each at its position in sweep order; the interlace passes of a step
  /// fill it in turn.
  /// </summary>
  public class InterlacedList<T>
  {
    private readonly SortedDictionary<int, T> items = new SortedDictionary<int, T>();

    /// <summary>
    /// The samples in position order.
    /// </summary>
    public ICollection<T> Values { get { return items.Values; } }

    /// <summary>
    /// Places samples[start .. start + count) at sequence + offset + k × gain, k = 0, 1, ….
    /// </summary>
    public void Arrange(int sequence, int offset, int gain, IList<T> samples, int start, int count)
    {
      for (int k = 0; k < count; k++)
      {
        items[sequence + offset + k * gain] = samples[start + k];
      }
    }
  }
}
