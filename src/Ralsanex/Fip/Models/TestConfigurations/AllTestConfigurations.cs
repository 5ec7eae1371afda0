/*
 * An editable test configuration set that mirrors the repository. The constructor copies the
 * config list and every selection from the repository. Save writes them all back and persists them
 * under a lock. Multi-fiber compatibility starts at Both and can be changed at any time through
 * ChangeMfCompatibility.
 */
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.TestConfigurations
{
    public class AllTestConfigurations : TestConfigurationsBase
    {
        private readonly object _saveLock = new object();

        public AllTestConfigurations(ITestConfigRepository testConfigRepository) : base(testConfigRepository)
        {
            TestConfigs = TestConfigRepository.TestConfigs;
            SingleFiberSelectedTestConfig = TestConfigRepository.SingleFiberSelectedTestConfig;
            TransceiverSelectedTestConfig = TestConfigRepository.TransceiverSelectedTestConfig;
            MultiFiberSelectedTestConfig = TestConfigRepository.MultiFiberSelectedTestConfig;
            MfTransceiverSelectedTestConfig = TestConfigRepository.MfTransceiverSelectedTestConfig;
            // The constructor assigns references without copying the list, so edits to the list
            // are shared with the repository before Save.
            SelectedTestConfig = TestConfigRepository.SelectedTestConfig;
            SelectedTestConfigKeys = TestConfigRepository.SelectedTestConfigKeys;
            // Starts at Both, whereas the test-flow set starts at None.
            MfCompatibility = MfCompatibility.Both;
        }

        public override bool CanEdit
        {
            // This set is always editable, whatever the loaded configs.
            get { return true; }
        }

        public override void ChangeMfCompatibility(MfCompatibility mfCompatibility)
        {
            MfCompatibility = mfCompatibility;
        }

        public override void Save()
        {
            // The lock keeps concurrent Save calls on this instance from interleaving the property
            // writes and the repository Save.
            lock (_saveLock)
            {
                TestConfigRepository.TestConfigs = TestConfigs;
                TestConfigRepository.SingleFiberSelectedTestConfig = SingleFiberSelectedTestConfig;
                TestConfigRepository.TransceiverSelectedTestConfig = TransceiverSelectedTestConfig;
                TestConfigRepository.MultiFiberSelectedTestConfig = MultiFiberSelectedTestConfig;
                TestConfigRepository.MfTransceiverSelectedTestConfig = MfTransceiverSelectedTestConfig;
                TestConfigRepository.SelectedTestConfig = SelectedTestConfig;
                TestConfigRepository.SelectedTestConfigKeys = SelectedTestConfigKeys;
                TestConfigRepository.Save();
            }
        }
    }
}
