/*
 * Wraps an SMU's direct sampling so that each sample reading gives one current point and one
 * voltage point, both tagged with the same time. The monitor reader is built from the context's
 * CUIO list and an Im-then-Vm decoder pair for the SMU. The reader is rebuilt whenever the sampler
 * is moved to another unit.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
   using System.Collections.Generic;
   using Agilent.B1500.DataModels;
   using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
   using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

   public class SmuIVDirectSampler : SmuDirectSampler
   {
      /// <summary>
      /// Replaced in ConformToUnit, so the Monitor property always returns the reader for the
      /// current SMU.
      /// </summary>
      private DataFmtIEEE754Reader monitor;

      public SmuIVDirectSampler (ISetupContext context, Smu smu)
         : base (context, smu)
      {
         this.monitor = new DataFmtIEEE754Reader (Typesafe.ThrowForNull (context).Cuios.ToArray(), Typesafe.ThrowForNull (context).Cuios.ToArray(), CreateDataDecoders (Typesafe.ThrowForNull (smu)));
      }

      protected override DataFmtIEEE754Reader Monitor
      {
         get { return this.monitor; }
      }

      /// <summary>
      /// The base class runs first, so the cuios field it maintains is up to date before the reader
      /// is rebuilt from it.
      /// </summary>
      protected override void ConformToUnit (Smu unit)
      {
         base.ConformToUnit (unit);
         this.monitor = new DataFmtIEEE754Reader (this.cuios.ToArray(), this.cuios.ToArray(), CreateDataDecoders (unit));
      }

      /// <summary>
      /// The compliance-side value is stored as current and the force-side value as voltage, which
      /// matches an SMU that forces voltage.
      /// </summary>
      protected override void Sample (IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide, IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage, IList<Sample<IQualifiedDouble, IQualifiedDouble>> current)
      {
         current.Add (new Sample<IQualifiedDouble, IQualifiedDouble> (time, complianceSide));
         voltage.Add (new Sample<IQualifiedDouble, IQualifiedDouble> (time, forceSide));
      }

      /// <summary>
      /// The decoders are ordered current monitor first, then voltage monitor.
      /// </summary>
      private static ChannelDataDecoder[] CreateDataDecoders (Smu smu)
      {
         return new ChannelDataDecoder[]
         {
            SmuDirectSampler.CreateImDataDecoder (smu),
            SmuDirectSampler.CreateVmDataDecoder (smu)
         };
      }
   }
}
