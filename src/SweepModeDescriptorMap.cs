/*
 * Two-way lookup between four descriptor names and SweepMode values, kept in a list built per
 * instance. Each Map overload scans the list and returns the partner of the first match, throwing
 * ArgumentException when nothing matches. Describe returns the descriptors in list order, starting
 * with LIN-SGL.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using KvpSweepMode = System.Collections.Generic.KeyValuePair<Agilent.B1500.DataModels.IDescriptor, Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.SweepMode>;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  public class SweepModeDescriptorMap
  {
    private readonly List<KvpSweepMode> map;

    public SweepModeDescriptorMap()
    {
      this.map = CreateMap();
    }

    public IDescriptor Map(SweepMode mode)
    {
      for (int i = 0; i < map.Count; i++)
      {
        KvpSweepMode p = map[i];
        if (p.Value.Equals(mode)) return p.Key;
      }

      throw new ArgumentException();
    }

    public SweepMode Map(IDescriptor mode)
    {
      for (int i = 0; i < map.Count; i++)
      {
        KvpSweepMode p = map[i];
        // Matching uses Key.Equals, so a lookup succeeds only if the passed descriptor compares
        // equal to one of these new Descriptor objects.
        if (p.Key.Equals(mode)) return p.Value;
      }

      throw new ArgumentException();
    }

    public IDescriptorSet Describe()
    {
      DescriptorSet x = new DescriptorSet();

      for (int i = 0; i < map.Count; i++)
      {
        x.Add(map[i].Key);
      }

      return x;
    }

    private static List<KvpSweepMode> CreateMap()
    {
      return new List<KvpSweepMode>()
      {
        new KvpSweepMode(new Descriptor("LIN-SGL"), SweepMode.LinearSingle),
        new KvpSweepMode(new Descriptor("LOG-SGL"), SweepMode.LogSingle),
        new KvpSweepMode(new Descriptor("LIN-DBL"), SweepMode.LinearDouble),
        new KvpSweepMode(new Descriptor("LOG-DBL"), SweepMode.LogDouble)
      };
    }
  }
}
