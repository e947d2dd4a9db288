using AgS = Agilent.B1500.Instrumentation.Models.TelbeTo;
using AKI = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using DataModel = Agilent.B1500.DataModels;
using Library = Agilent.B1500.Library;
using System.Collections.Generic;
using System.Linq;
using Trans = Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo {
    /// <summary>
    /// This abstract class brings up SmuSpot behavior, in part, from the facility of
    /// InstrumentalSetting.
    /// </summary>
    public
    abstract class SmuSpotCommonSetting : InstrumentalSetting, ISweepSetting, ISweepTiming {
        /// <summary>
        /// Determine wheter SmuSpot's stillness is to keep definitely.
        /// </summary>
        /// <returns>"true" if the SmuSetting is to keep its stillness. Otherwise, "false".</returns>
        protected abstract bool TestSettingStillness();

        /// <summary>
        /// Constructs an instance of SmuSpotCommonSetting.
        /// </summary>
        /// <param name="context"></param>
        protected
        SmuSpotCommonSetting(AgS::Primitives.ISetupContext context) : base(context) {}

        /// <summary>
        /// This read-only property returns a constant hold time (i.e. 0 [second]).
        /// </summary>
        public
        DataModel::IQualifiedDouble HoldTime {
            // Hold time is fixed at zero; the second argument is passed to Qualify along with the
            // value.
            get { return Qualify(0.0, 1.0e-6); }
        }

        /// <summary>
        /// This read-only property always returns SweepMode.LinearSingle.
        /// </summary>
        public
        AgS::Intrinsics.SweepMode Mode {
            get { return AgS::Intrinsics.SweepMode.LinearSingle; }
        }

        /// <summary>
        /// This read-only property returns the step count, which SMU spot measurement always return 1.
        /// </summary>
        public
        int StepCount {
            get { return 1; }
        }

        /// <summary>
        /// This write-only property is ignored because of the nature of SMU spot
        /// measurement.
        /// </summary>
        public
        AKI::SmuOutputMode outputMode {
            // The setter deliberately discards the value, since a spot measurement has only one
            // output mode.
            set {}
        }

        /// <summary>
        /// This write-only property ignores the channel number information because of
        /// the nature of SMU spot measurement.
        /// </summary>
        public
        AgS::Intrinsics.Channel chNumInfo {
            set {}
        }

        /// <summary>
        /// This read-only property returns the instance of a class (i.e. NullIndexer)
        /// that handles indexing the interlaced series.
        /// </summary>
        /// <remarks>
        /// There is no particular concept called "interlacing" in SMU Pulse Sweep, so it
        /// is architecturally needed that TIV Command Rewriter asks about "Interlacing"
        /// with which it builds up indexing, but notwithstanding, an instance of a
        /// class that do nothing is returned
        /// </remarks>
        public
        IIndexer Interlacing {
            // A new NullIndexer is returned on every read, so callers should not rely on reference
            // identity between reads.
            get { return new NullIndexer(); }
        }

        /// <summary>
        /// This read-only property always returns 1 because there is no particular
        /// concept called "interlacing" in SMU Pulse Sweep.
        /// </summary>
        public
        int InterlacedStepCount {
            get { return 1; }
        }

        /// <summary>
        /// This read-only property always returns 1.
        /// </summary>
        public
        int TotalSampleCount {
            // A spot measurement yields exactly one sample, which is consistent with StepCount and
            // InterlacedStepCount being 1.
            get { return 1; }
        }

        /// <summary>
        /// This read-only property always returns 1.
        /// </summary>
        public
        int SampleDivision {
            get { return 1; }
        }

        /// <summary>
        /// This read-only property returns an instance of a class (i.e. NullIndexer)
        /// that handles indexing the duplex stimulus.
        /// </summary>
        public
        IIndexer Duplex {
            get { return new NullIndexer(); }
        }

        /// <summary>
        /// This read-only property always returns 1 because there is no particular
        /// concept called "gain" in SMU Pulse Sweep.
        /// </summary>
        /// <remarks>
        /// There is no particular concept called "gain" in SMU Pulse Sweep, but gain
        /// information is necessary for all the measurement sweep.  This member function
        /// always returns 1 only for the reason of avoiding division by zero.
        /// </remarks>
        public
        double Gain {
            // Kept at 1.0 because callers divide by gain; returning zero would cause a division by
            // zero.
            get { return 1.0; }
        }

        /// <summary>
        /// Determine if this setting keeps its stillness.
        /// </summary>
        /// <returns>true if the setting keeps its stillness; otherwise, false</returns>
        public
        bool TestStillness() {
            // Public entry point that forwards to the subclass-specific stillness test.
            return TestSettingStillness();
        }
    }

    /// <summary>
    /// Spot setting for SMU pulse measurement; it contributes no command caches and never reports
    /// stillness.
    /// </summary>
    public
    class SmuPulseSpotCommonSetting : SmuSpotCommonSetting {
        /// <summary>
        /// Constructs an instance of SmuPulseSpotCommonSetting.
        /// </summary>
        /// <param name="context"></param>
        public
        SmuPulseSpotCommonSetting(AgS::Primitives.ISetupContext context) : base(context) {}

        /// <summary>
        /// Collect command caches of this SmuSpot measurement.
        /// </summary>
        /// <param name="commands"></param>
        protected override
        void CollectSetting(List<ICommandCache> commands) {}

        /// <summary>
        /// Always false, so TestStillness on a pulse spot setting never lets a caller treat it as
        /// unchanged.
        /// </summary>
        protected override
        bool TestSettingStillness() {
            return false;
        }
    }
}
