/*
 * Holds a value snapshot of one test configuration's analysis settings plus a stop-on-first-fail
 * flag. The constructor copies the settings out of an ITestConfig. The editing view model later
 * rebuilds a new snapshot from its items, and Equals compares snapshots setting by setting.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public struct AnalysisConfigurationModel
    {
        public ConnectorType Connector { get; set; }
        public Tip Tip { get; set; }
        public ConnectorSubType ConnectorSub { get; set; }
        public bool IsKeyUp { get; set; }
        public FiberArrangement FiberArrangement { get; set; }
        public bool InspectionAnalysis { get; set; }
        public bool ContinuityAnalysis { get; set; }
        public bool PolarityAnalysis { get; set; }
        public Polarity PolarityExpected { get; set; }
        public bool StopOnFirstFail { get; set; }
        public FiberType Mode { get; set; }
        public PolishingType Polish { get; set; }

        /// <summary>
        /// Chaining to this() zero-initialises every auto-property backing field, which a struct
        /// constructor needs before the body may call the property setters.
        /// </summary>
        public AnalysisConfigurationModel(ITestConfig testConfig, bool stopOnFirstFail)
            : this()
        {
            Connector = testConfig.Connector;
            Tip = testConfig.Tip;
            ConnectorSub = testConfig.ConnectorSub;
            IsKeyUp = testConfig.IsKeyUp;
            FiberArrangement = testConfig.FiberArrangement;
            InspectionAnalysis = testConfig.InspectionAnalysis;
            ContinuityAnalysis = testConfig.ContinuityAnalysis;
            PolarityAnalysis = testConfig.PolarityAnalysis;
            PolarityExpected = testConfig.PolarityExpected;
            Mode = testConfig.Mode;
            Polish = testConfig.Polish;
            // This is the one setting that comes from the argument rather than from the test
            // configuration.
            StopOnFirstFail =       stopOnFirstFail;
        }

        /// <summary>
        /// All twelve properties must match for true; a difference in any single one, for example
        /// only IsKeyUp, makes two snapshots unequal.
        /// </summary>
        public bool Equals(AnalysisConfigurationModel other)
        {
            return Connector == other.Connector && Tip == other.Tip && ConnectorSub == other.ConnectorSub && IsKeyUp == other.IsKeyUp && FiberArrangement == other.FiberArrangement && InspectionAnalysis == other.InspectionAnalysis && ContinuityAnalysis == other.ContinuityAnalysis && PolarityAnalysis == other.PolarityAnalysis && PolarityExpected == other.PolarityExpected && StopOnFirstFail == other.StopOnFirstFail && Mode == other.Mode && Polish == other.Polish;
        }
    }
}
