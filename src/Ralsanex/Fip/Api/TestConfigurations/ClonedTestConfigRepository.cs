/*
 * Test config repository built from an analysis setup, an optional original test config and an
 * inspection flag. Inspection, connector subtype and tip are read-only in effect, because their
 * setters discard values. Key orientation, fiber arrangement, polarity and continuity are copied
 * from the original config once, at construction, and can then be changed independently. Save does
 * nothing, and LoadTestConfigs returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Api.Serialization.TestConfigs;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Api.TestConfigurations
{
    /// <summary>
    /// This instance does not store anything as all the info is read from the calling function and stored when running
    /// a test with an instance of <see cref="TestConfigWrapper"/>
    /// </summary>
    class ClonedTestConfigRepository:ITestConfigRepository
    {
        /// <summary>
        /// Must be non-null, because the ConnectorSubType and Tip getters dereference it.
        /// </summary>
        private readonly AnalysisSetupBase _analysisSetup;
        private readonly ITestConfig _testConfigOriginal;
        private readonly bool _inspectioAnalysis;

        /// <summary>
        /// The constructor parameter is insectionAnalysis while the field is _inspectioAnalysis;
        /// both hold the same flag.
        /// </summary>
        public ClonedTestConfigRepository(AnalysisSetupBase analysisSetup, ITestConfig testConfig, bool insectionAnalysis)
        {
            _analysisSetup = analysisSetup;
            _testConfigOriginal = testConfig;
            _inspectioAnalysis = insectionAnalysis;
            // These are snapshots: later changes to the original config are not seen. With a null
            // original, the values are key up, Array1x8, and no polarity or continuity analysis.
            KeyOrientation = GetOriginalValue(c => c.IsKeyUp, true);
            FiberArrangement = GetOriginalValue(c => c.FiberArrangement, FiberArrangement.Array1x8);
            PolarityAnalysis = GetOriginalValue(c => c.PolarityAnalysis, false);
            ContinuityAnalysis = GetOriginalValue(c => c.ContinuityAnalysis, false);
        }

        public bool InspectionAnalysis 
        {
            get => _inspectioAnalysis;
            // Assignments are ignored, so the value stays whatever the constructor received.
            set
            {

            }
        }

        public ConnectorSubType ConnectorSubType
        {
            get => _analysisSetup.ConnectorSubType;
            set
            {

            }
        }

        public Tip Tip
        {
            get => _analysisSetup.Tip;
            set
            {

            }
        }

        public bool KeyOrientation { get; set; }

        public FiberArrangement FiberArrangement { get; set; }

        public bool PolarityAnalysis { get; set; }

        public bool ContinuityAnalysis { get; set; }

        public Polarity PolarityExpected { get; set; }
        public List<ITestConfig> TestConfigs { get; set; }
        public ITestConfig SingleFiberSelectedTestConfig { get; set; }
        public ITestConfig TransceiverSelectedTestConfig { get; set; }
        public ITestConfig MultiFiberSelectedTestConfig { get; set; }
        public ITestConfig MfTransceiverSelectedTestConfig { get; set; }
        public ITestConfig SelectedTestConfig { get; set; }
        public Dictionary<string, string> SelectedTestConfigKeys { get; set ; }

        public void Save()
        {
            //Nothing to do
        }

        public List<ITestConfig> LoadTestConfigs(string filePath)
        {
            // Callers get null, not an empty list, whatever path is passed.
            return null;
        }

        /// <summary>
        /// Applies the selector to the original config, or returns the default when there is none.
        /// For example, a null config with the IsKeyUp selector and default true yields true.
        /// </summary>
        private T GetOriginalValue<T>(Func<ITestConfig, T> func, T defaultValue)
        {
            if (_testConfigOriginal != null)
            {
                return func(_testConfigOriginal);
            }
            return defaultValue;
        }

    }
}
