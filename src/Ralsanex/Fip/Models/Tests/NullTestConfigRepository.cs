/*
 * A repository that stores nothing: each property is a plain in-memory slot, and Save does
 * nothing. LoadTestConfigs returns null rather than an empty list, so callers must check the
 * result. It can stand in where TestConfigurationsBase needs a repository to back its selection
 * properties.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;

namespace Ralsanex.Fip.Models.Tests
{
    public class NullTestConfigRepository : ITestConfigRepository
    {
        public List<ITestConfig> TestConfigs { get; set; }
        public ITestConfig SingleFiberSelectedTestConfig { get; set; }
        public ITestConfig TransceiverSelectedTestConfig { get; set; }
        public ITestConfig MultiFiberSelectedTestConfig { get; set; }
        public ITestConfig MfTransceiverSelectedTestConfig { get; set; }
        public ITestConfig SelectedTestConfig { get; set; }
        public Dictionary<string, string> SelectedTestConfigKeys { get; set; }
        public ConnectorSubType ConnectorSubType { get; set; }
        public Tip Tip { get; set; }
        public bool KeyOrientation { get; set; }
        public FiberArrangement FiberArrangement { get; set; }
        public Polarity PolarityExpected { get; set; }
        public bool PolarityAnalysis { get; set; }
        public bool ContinuityAnalysis { get; set; }
        public bool InspectionAnalysis { get; set; }

        public void Save()
        {
        }

        public List<ITestConfig> LoadTestConfigs(String filePath)
        {
            return null;
        }
    }
}
