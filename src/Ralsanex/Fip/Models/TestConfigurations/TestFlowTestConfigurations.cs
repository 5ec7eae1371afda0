/*
 * A test configuration set for a test flow, filled by one setup method: from repository defaults,
 * from a measure's configs, from names looked up in the repository, or from files loaded through
 * the repository. Each setup except the defaults path ends by choosing a selected config through
 * SetSelectedTestConfig. Loading from files records per-file errors and loaded names in two
 * dictionaries. Only the defaults path enables editing and lets Save write back to the repository.
 * Multi-fiber compatibility starts at None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Models.TestConfigurations
{
    public class TestFlowTestConfigurations : TestConfigurationsBase
    {
        /// <summary>
        /// Set only by SetupFromNothing, and Save does nothing while it is false.
        /// </summary>
        private bool _usingDefaultRepository;
        /// <summary>
        /// Starts false, becomes true in SetupFromNothing and false in SetupFromFiles, and is left
        /// alone by the other setups.
        /// </summary>
        private bool _canEdit;

        /// <summary>
        /// Keyed by file path with a reason text as the value, and a later reason for the same file
        /// overwrites an earlier one.
        /// </summary>
        public Dictionary<string, string> TestConfigsInError { get; private set; }
        /// <summary>
        /// Maps a file path to the name of the first config in that file, recorded once any config
        /// from the file is accepted.
        /// </summary>
        public Dictionary<string, string> LoadedTestConfiguration { get; private set; }

        private readonly object _saveLock = new object();

        public TestFlowTestConfigurations(ITestConfigRepository testConfigRepository) : base(testConfigRepository)
        {
            MfCompatibility = MfCompatibility.None;
            TestConfigsInError = new Dictionary<string, string>();
            LoadedTestConfiguration = new Dictionary<string, string>();
            SelectedTestConfigKeys = new Dictionary<string, string>();
        }

        public void SetupFromNothing()
        {
            // Copies the list, so edits here do not touch the repository's list until Save.
            TestConfigs = new List<ITestConfig>(TestConfigRepository.TestConfigs);
            _usingDefaultRepository = true;
            SingleFiberSelectedTestConfig = TestConfigRepository.SingleFiberSelectedTestConfig;
            TransceiverSelectedTestConfig = TestConfigRepository.TransceiverSelectedTestConfig;

            if (TestConfigRepository.SelectedTestConfig.Connector != ConnectorType.ConnexoptixMF24 || TestConfigRepository.SelectedTestConfig.Connector != ConnectorType.USBC)
            {
                SelectedTestConfig = SingleFiberSelectedTestConfig;
            }

            SelectedTestConfigKeys = TestConfigRepository.SelectedTestConfigKeys;

            if (MfCompatibility == MfCompatibility.None)
            {
                // With None, no multi-fiber selection is taken from the repository.
                MultiFiberSelectedTestConfig = null;
            }
            else
            {
                MultiFiberSelectedTestConfig = TestConfigRepository.MultiFiberSelectedTestConfig;
            }
            _canEdit = true;
        }

        public void SetupFromMeasure(List<ITestConfig> testCfgs)
        {
            TestConfigs = testCfgs;

            if (TestConfigs.Count > 0)
            {
                // The first config's name is passed as the selection, while an empty list passes
                // an empty string and keeps any earlier selection.
                SetSelectedTestConfig(TestConfigs.First().Name);
            }
            else
            {
                SetSelectedTestConfig(string.Empty);
            }
        }

        public override bool CanEdit
        {
            get { return _canEdit; }
        }

        public bool SetupFromNames(IList<string> names, string selected)
        {
            // When no name matches, this returns false and leaves TestConfigs and the selections
            // untouched.
            if (!SetTestConfigsFromNames(names))
            {
                return false;
            }

            SetSelectedTestConfig(selected);

            return true;
        }

        public void SetSelectedTestConfig(string selected)
        {
            // Recomputed from the current TestConfigs on each call, and null when no config has
            // that connector.
            SingleFiberSelectedTestConfig = TestConfigs.FirstOrDefault(x => x.Connector == ConnectorType.ConnexoptixMF24);
            TransceiverSelectedTestConfig = TestConfigs.FirstOrDefault(x => x.Connector == ConnectorType.USBC);

            if (!string.IsNullOrEmpty(selected))
            {
                // The selected string goes to LoadTestConfigs, and the first loaded config's name
                // is then matched case-insensitively in TestConfigs. If it is absent,
                // SelectedTestConfig becomes null.
                var loadedTestConfigs = LoadTestConfigs(selected);
                if (loadedTestConfigs != null && loadedTestConfigs.Count > 0)
                {
                    SelectedTestConfig = TestConfigs.FirstOrDefault(x => string.Equals(loadedTestConfigs.First().Name, x.Name, StringComparison.CurrentCultureIgnoreCase));
                }
            }

            // Falls back to the first config only when nothing is selected, so with an empty
            // selected string any earlier selection stays.
            if (SelectedTestConfig == null && TestConfigs.Count > 0)
            {
                SelectedTestConfig = TestConfigs.First();
            }
        }

        private bool SetTestConfigsFromNames(IList<string> names)
        {
            var testConfigs = new List<ITestConfig>();
            foreach (var name in names)
            {
                // The match is case-insensitive under the current culture, and unknown names are
                // skipped silently. The result keeps the order of names.
                var testConfig = TestConfigRepository.TestConfigs.FirstOrDefault(x => string.Equals(name, x.Name, StringComparison.CurrentCultureIgnoreCase));
                if (testConfig != null)
                {
                    testConfigs.Add(testConfig);
                }
            }
            if (testConfigs.Count == 0)
            {
                return false;
            }

            TestConfigs = testConfigs;

            return true;
        }

        public void SetupFromFiles(IList<string> filePaths)
        {
            // A set built from files is read-only.
            _canEdit = false;
            SetTestConfigsFromFiles(filePaths);

            // An empty selection leads to the first loaded config unless a config is already
            // selected.
            SetSelectedTestConfig(string.Empty);
        }

        private void SetTestConfigsFromFiles(IList<string> filePaths)
        {
            var testConfigs = new List<ITestConfig>();
            foreach (var filePath in filePaths)
            {
                var loadedTestConfigs = LoadTestConfigs(filePath);
                // A file that loads null or nothing is marked invalid, and the remaining files
                // still load.
                if (loadedTestConfigs == null || loadedTestConfigs.Count <= 0)
                {
                    TestConfigsInError[filePath] = "Invalid TestConfig";
                    continue;
                }

                foreach (var testConfig in loadedTestConfigs)
                {
                    // With None, multi-fiber configs are rejected one by one, and other configs in
                    // the same file are still taken.
                    if (MfCompatibility == MfCompatibility.None)
                    {
                        if (testConfig.Connector.IsMf())
                        {
                            TestConfigsInError[filePath] = "MF TestConfig";
                            continue;
                        }
                    }
                    // The Key is checked against configs already accepted from any file, so the
                    // first occurrence wins.
                    if (testConfigs.Exists(x => x.Key == testConfig.Key))
                    {
                        TestConfigsInError[filePath] = "Duplicate TestConfig";
                        continue;
                    }
                    testConfigs.Add(testConfig);
                    // The recorded name is always the file's first config, even if that config was
                    // rejected.
                    LoadedTestConfiguration[filePath] = loadedTestConfigs.First().Name;
                }
            }
            // TestConfigs is replaced even when every file failed, leaving it empty.
            TestConfigs = testConfigs;
        }

        private List<ITestConfig> LoadTestConfigs(string filePath)
        {
            return TestConfigRepository.LoadTestConfigs(filePath);
        }

        public override void Save()
        {
            if (!_usingDefaultRepository)
            {
                // Sets built from a measure, from names or from files are never persisted.
                return;
            }

            lock (_saveLock)
            {
                TestConfigRepository.TestConfigs = TestConfigs;
                TestConfigRepository.SingleFiberSelectedTestConfig = SingleFiberSelectedTestConfig;
                TestConfigRepository.TransceiverSelectedTestConfig = TransceiverSelectedTestConfig;
                TestConfigRepository.SelectedTestConfig = SelectedTestConfig;
                // Unlike the all-configurations set, multi-fiber selections are not written back
                // here.
                TestConfigRepository.SelectedTestConfigKeys = SelectedTestConfigKeys;
                TestConfigRepository.Save();
            }
        }
    }
}
