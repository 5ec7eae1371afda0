/*
 * Test config repository built from an analysis setup, optional multi-fiber connector info and an
 * inspection flag. Connector-derived values (key orientation, fiber arrangement, polarity and
 * continuity) are recomputed from the connector info on every read. All of their setters, and
 * those of inspection, subtype and tip, discard values. Save does nothing, and LoadTestConfigs
 * returns null.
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
    class MeasureTestConfigRepository:ITestConfigRepository
    {
        /// <summary>
        /// Must be non-null, because the ConnectorSubType and Tip getters dereference it.
        /// </summary>
        private readonly AnalysisSetupBase _analysisSetup;
        private readonly MFConnectorInfo _mfConnectorInfo;
        private readonly bool _inspectioAnalysis;

        public MeasureTestConfigRepository(AnalysisSetupBase analysisSetup, MFConnectorInfo mfConnectorInfo, bool insectionAnalysis)
        {
            _analysisSetup = analysisSetup;
            _mfConnectorInfo = mfConnectorInfo;
            _inspectioAnalysis = insectionAnalysis;
        }

        public bool InspectionAnalysis 
        {
            get => _inspectioAnalysis;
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

        /// <summary>
        /// Read live from the connector info each time. The setter is empty, so assigned values are
        /// lost.
        /// </summary>
        public bool KeyOrientation { get => GetMfConnectorValue(c => c.IsUp, true); set { } }

        /// <summary>
        /// The cast maps the connector type numerically, so the two enums must share values.
        /// Without connector info the result is Array1x8.
        /// </summary>
        public FiberArrangement FiberArrangement { get => GetMfConnectorValue(c => (FiberArrangement)c.Type, FiberArrangement.Array1x8); set { } }

        /// <summary>
        /// Bit test on the analysis configuration flags. For example, a configuration of only
        /// Continuity gives PolarityAnalysis false and ContinuityAnalysis true.
        /// </summary>
        public bool PolarityAnalysis { get => GetMfConnectorValue(c => (c.AnalysisConfiguration & AnalysisConfiguration.Polarity) != 0, false); set { } }

        public bool ContinuityAnalysis { get => GetMfConnectorValue(c => (c.AnalysisConfiguration & AnalysisConfiguration.Continuity) != 0, false); set { } }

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
            // Callers get null, not an empty list.
            return null;
        }

        /// <summary>
        /// Returns the selector's result on the connector info, or the default when it is null, so
        /// every getter stays defined without connector info.
        /// </summary>
        private T GetMfConnectorValue<T>(Func<MFConnectorInfo, T> func, T defaultValue)
        {
            if (_mfConnectorInfo != null)
            {
                return func(_mfConnectorInfo);
            }
            return defaultValue;
        }

    }
}
