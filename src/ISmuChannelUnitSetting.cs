/*
 * Per-channel SMU unit setting that exposes IsNull, the unit, output order, mode and function.
 * Assign, SyncUnitAssignment and AssignOutputOrder each return an ISmuChannelUnitSetting, so calls
 * can be chained. Collect appends to three caller-owned collections: data strings, channel-decoder
 * pairs and data generators.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public interface ISmuChannelUnitSetting
  {
    bool IsNull { get; }

    SmuDescriptor Unit { get; }

    int OutputOrder { get; }

    SmuOutputMode OutputMode { get; }

    SmuOutputFunction OutputFunction { get; }

    ISmuChannelUnitSetting Assign(SmuDescriptor unit);

    ISmuChannelUnitSetting SyncUnitAssignment();

    ISmuChannelUnitSetting AssignOutputOrder(int value);

    ISmuChannelUnitSetting Assign(SmuOutputMode outputMode);

    // データ揃えフェーズ：揃えたチャンネルアサインメント、メジャメントデータコードを集める
    void Collect(
      StringCollection data,
      List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries,
      List<ChannelDataGenerator> generators);
  }
}
