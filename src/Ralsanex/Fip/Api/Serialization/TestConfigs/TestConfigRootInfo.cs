/*
 * Serializable record of the repository's persisted state: key and hidden entries for the
 * configurations, the selection for each category, the slot-to-key map, and the connector and
 * analysis options. The protected constructor reads each named entry through TryGet. The enum and
 * boolean settings are given defaults, while the object-valued entries are not. GetObjectData
 * writes the same names plus a version number, so the two methods must keep their name sets in
 * step.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Models;
using Ralsanex.Kernos;
using System.Runtime.Serialization;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Serialization;

namespace Ralsanex.Fip.Api.Serialization.TestConfigs
{
    [Serializable]
    internal class TestConfigRootInfo : ISerializableInfo
    {
        /// <summary>
        /// Written on every save under SerializationVersionName. The reading constructor does not
        /// look at it.
        /// </summary>
        private const int CurrentSerializationVersion = 2;

        /// <summary>
        /// Stored entries are matched by these exact strings, so renaming one means values saved
        /// under the old name are no longer read back.
        /// </summary>
        private const string SerializationVersionName = "version";
        private const string TestConfigsName = "list";
        private const string SelectedTestConfigName = "selected";
        private const string SingleFiberSelectedTestConfigName = "selectedSf";
        private const string TransceiverSelectedTestConfigName = "selectedTrans";
        private const string MultiFiberSelectedTestConfigName = "selectedMf";
        private const string MfTransceiverSelectedTestConfigName = "selectedMfTrans";
        private const string SelectedTestConfigKeysName = "selectedKeys";
        private const string ConnectorSubTypeName = "subType";
        private const string TipName = "tip";
        private const string KeyOrientationName = "key";
        private const string FiberArrangementName = "fibArr";
        private const string PolarityExpectedName = "pol_ex";
        private const string PolarityAnalysisName = "pol";
        private const string ContinuityAnalysisName = "cont";
        private const string InspectionAnalysisName = "insp";

        /// <summary>
        /// Each entry carries only a Key and a Hidden flag, as built by the repository's
        /// CreateInfoFromModel.
        /// </summary>
        public List<TestConfigInfo> TestConfigs { get; set; }
        public TestConfigInfo SelectedTestConfig { get; set; }
        public TestConfigInfo SingleFiberSelectedTestConfig { get; set; }
        public TestConfigInfo TransceiverSelectedTestConfig { get; set; }
        public TestConfigInfo MultiFiberSelectedTestConfig { get; set; }
        public TestConfigInfo MfTransceiverSelectedTestConfig { get; set; }
        /// <summary>
        /// Maps slot names such as "SfSm" or "MfMmAPC" to configuration keys.
        /// </summary>
        public Dictionary<string, string> SelectedTestConfigKeys { get; set; }
        public ConnectorSubType ConnectorSubType { get; set; }
        public Tip Tip { get; set; }
        public bool KeyOrientation { get; set; }
        public FiberArrangement FiberArrangement { get; set; }
        public Polarity PolarityExpected { get; set; }
        public bool PolarityAnalysis { get; set; }
        public bool ContinuityAnalysis { get; set; }
        public bool InspectionAnalysis { get; set; }

        /// <summary>
        /// Used when the repository builds a record to save with an object initializer.
        /// </summary>
        public TestConfigRootInfo()
        {
        }

        /// <summary>
        /// Deserialization constructor. The defaults passed here match the values the repository
        /// uses when no record is returned at all.
        /// </summary>
        protected TestConfigRootInfo(ISerializationInfo info, StreamingContext context)
        {
            // No default is passed for object-valued entries; the repository treats a null here as
            // absent and uses its storage defaults.
            TestConfigs = info.TryGet<List<TestConfigInfo>>(TestConfigsName);
            SelectedTestConfig = info.TryGet<TestConfigInfo>(SelectedTestConfigName);
            SingleFiberSelectedTestConfig = info.TryGet<TestConfigInfo>(SingleFiberSelectedTestConfigName);
            TransceiverSelectedTestConfig = info.TryGet<TestConfigInfo>(TransceiverSelectedTestConfigName);
            MultiFiberSelectedTestConfig = info.TryGet<TestConfigInfo>(MultiFiberSelectedTestConfigName);
            MfTransceiverSelectedTestConfig = info.TryGet<TestConfigInfo>(MfTransceiverSelectedTestConfigName);
            SelectedTestConfigKeys = info.TryGet<Dictionary<string, string>>(SelectedTestConfigKeysName);
            ConnectorSubType = info.TryGet(ConnectorSubTypeName, ConnectorSubType.Fixed);
            Tip = info.TryGet(TipName, Tip.Male);
            KeyOrientation = info.TryGet(KeyOrientationName, true);
            FiberArrangement = info.TryGet(FiberArrangementName, FiberArrangement.Arrangement12FiberMPO);
            PolarityExpected = info.TryGet(PolarityExpectedName, Polarity.TypeA);
            PolarityAnalysis = info.TryGet(PolarityAnalysisName, false);
            ContinuityAnalysis = info.TryGet(ContinuityAnalysisName, false);
            InspectionAnalysis = info.TryGet(InspectionAnalysisName, true);
        }

        public void GetObjectData(ISerializationInfo info, StreamingContext context)
        {
            // The version is added first, ahead of the data entries.
            info.AddValue(SerializationVersionName, CurrentSerializationVersion);
            info.AddValue(TestConfigsName, TestConfigs);
            info.AddValue(SelectedTestConfigName, SelectedTestConfig);
            info.AddValue(SingleFiberSelectedTestConfigName, SingleFiberSelectedTestConfig);
            info.AddValue(TransceiverSelectedTestConfigName, TransceiverSelectedTestConfig);
            info.AddValue(MultiFiberSelectedTestConfigName, MultiFiberSelectedTestConfig);
            info.AddValue(MfTransceiverSelectedTestConfigName, MfTransceiverSelectedTestConfig);
            info.AddValue(SelectedTestConfigKeysName, SelectedTestConfigKeys);
            // Enum settings are added as their enum values, and the constructor reads them back
            // with enum-typed defaults.
            info.AddValue(ConnectorSubTypeName, ConnectorSubType);
            info.AddValue(TipName, Tip);
            info.AddValue(KeyOrientationName, KeyOrientation);
            info.AddValue(FiberArrangementName, FiberArrangement);
            info.AddValue(PolarityExpectedName, PolarityExpected);
            info.AddValue(PolarityAnalysisName, PolarityAnalysis);
            info.AddValue(ContinuityAnalysisName, ContinuityAnalysis);
            info.AddValue(InspectionAnalysisName, InspectionAnalysis);
        }
    }
}
