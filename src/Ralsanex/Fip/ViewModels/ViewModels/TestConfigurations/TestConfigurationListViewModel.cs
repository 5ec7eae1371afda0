/*
 * Keeps a lazily built list of TestConfigViewModel2, one for each config in a
 * TestConfigurationsBase, and tracks one selected item. Three remembered keys, one each for
 * single-fiber, transceiver and other connectors, decide which item gets selected when a list is
 * assigned. The keys are seeded from the collection's per-connector selections and updated on
 * every selection. Both the list setter and the selection setter pass ChangeProperty an unselect
 * callback and a select callback. These keep the IsSelected flags and the remembered keys
 * consistent. Subclasses can change how the list and its items are built.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// View model encapsulating a list of test configurations and a selected test configuration.
    /// </summary>
    public class TestConfigurationListViewModel : Mvvm.BaseViewModel
    {
        public static readonly string PropertyTestConfigurationsList = "TestConfigurationsList";
        public static readonly string PropertySelectedTestConfig = "SelectedTestConfig";

        protected readonly TestConfigurationsBase TestConfigurations;

        /// <summary>
        /// Stays null until TestConfigurationsList is first read.
        /// </summary>
        private List<TestConfigViewModel2> _testConfigurations;
        private TestConfigViewModel2 _selectedTestConfig;

        /// <summary>
        /// Each key is null when the collection had no selection for that connector kind.
        /// </summary>
        private string _selectedtestConfigSf;
        private string _selectedtestConfigTrans;
        private string _selectedtestConfigMf;

        /// <summary>
        /// Shared by every instance and every subclass, so adding to it would affect all of them.
        /// </summary>
        protected static readonly List<TestConfigViewModel2> EmptyList = new List<TestConfigViewModel2>();

        protected List<ITestConfig> AllTestConfigurations
        {
            get { return TestConfigurations.TestConfigs; }
        }

        /// <summary>
        /// Chains to the main constructor, passing the keys of the collection's single-fiber,
        /// transceiver and multi-fiber selections, or null where none exists.
        /// </summary>
        public TestConfigurationListViewModel(TestConfigurationsBase testConfigurations)
            : this(testConfigurations, GetSingleFiberSelectedTestConfigKey(testConfigurations), GetTransceiverSelectedTestConfigKey(testConfigurations), GetMultiFiberSelectedTestConfigKey(testConfigurations))
        {

        }


        private static string GetTransceiverSelectedTestConfigKey(TestConfigurationsBase testConfigurations)
        {
            if (testConfigurations.TransceiverSelectedTestConfig == null)
                return null;

            return testConfigurations.TransceiverSelectedTestConfig.Key;
        }

        private static string GetSingleFiberSelectedTestConfigKey(TestConfigurationsBase testConfigurations)
        {
            if (testConfigurations.SingleFiberSelectedTestConfig == null)
                return null;

            return testConfigurations.SingleFiberSelectedTestConfig.Key;
        }

        private static string GetMultiFiberSelectedTestConfigKey(TestConfigurationsBase testConfigurations)
        {
            if (testConfigurations.MultiFiberSelectedTestConfig == null)
                return null;

            return testConfigurations.MultiFiberSelectedTestConfig.Key;
        }

        public TestConfigurationListViewModel(TestConfigurationsBase testConfigurations, string selectedtestConfigSf, string selectedtestConfigTrans, string selectedtestConfigMf)
        {
            TestConfigurations = testConfigurations;
            _selectedtestConfigSf = selectedtestConfigSf;
            _selectedtestConfigTrans = selectedtestConfigTrans;
            _selectedtestConfigMf = selectedtestConfigMf;
        }

        protected virtual List<TestConfigViewModel2> CreateTestConfigurations()
        {
            // Builds one view model per config, in the collection's order, through the overridable
            // CreateViewModel.
            return AllTestConfigurations.Select(CreateViewModel).ToList();
        }

        protected virtual TestConfigViewModel2 CreateViewModel(ITestConfig testConfig)
        {
            return new TestConfigViewModel2(testConfig);
        }

        /// <summary>
        /// Gets all available test configurations.
        /// </summary>
        public List<TestConfigViewModel2> TestConfigurationsList
        {
            get
            {
                // The first read builds the list through the setter, so the selection callbacks
                // run and an initial selection is made from the remembered keys.
                if (_testConfigurations == null)
                    InitializeTestConfigurations();

                return _testConfigurations;
            }
            protected set
            {
                // The lambda ignores its argument and checks the current selection against the
                // incoming list.
                ChangeProperty(PropertyTestConfigurationsList, value, ref _testConfigurations,
                               x => { UnselectTestConfig(value); }, SelectTestConfig);
            }
        }


        public string SelectedTestConfigTitle
        {
            get { return Resources.Properties.Fip.Resources.SelectedTestConfig.ToUpper(); }
        }


        protected void SelectTestConfig()
        {
            SelectTestConfig(TestConfigurationsList);
        }

        /// <summary>
        /// Looks keys up in priority order: single-fiber, then transceiver, then multi-fiber. For
        /// example, if the single-fiber key matches nothing but the transceiver key matches, that
        /// item is chosen. If no key matches, SelectedTestConfig becomes null.
        /// </summary>
        private void SelectTestConfig(List<TestConfigViewModel2> newList)
        {
            //avoid selecting another test config if it is already done
            if (SelectedTestConfig != null)
                return;

            // Every lookup uses the new list directly, not the TestConfigurationsList property.
            TestConfigViewModel2 selectedTestConfig = newList.FirstOrDefault(x => x.Key == _selectedtestConfigSf);
            if (selectedTestConfig == null)
            {
                selectedTestConfig = newList.FirstOrDefault(x => x.Key == _selectedtestConfigTrans);

                if (selectedTestConfig == null)
                    selectedTestConfig = newList.FirstOrDefault(x => x.Key == _selectedtestConfigMf);
            }

            SelectedTestConfig = selectedTestConfig;
        }

        private void UnselectTestConfig(List<TestConfigViewModel2> newList)
        {
            // Keeps the current selection only when it is also in the new list. Otherwise it is
            // cleared, so SelectTestConfig picks again from the keys.
            if (SelectedTestConfig != null && newList != null && newList.Contains(SelectedTestConfig))
                return;
            SelectedTestConfig = null;
        }


        /// <summary>
        /// Gets current test configuration.
        /// </summary>
        public TestConfigViewModel2 SelectedTestConfig
        {
            get { return _selectedTestConfig; }
            protected set { ChangeProperty(PropertySelectedTestConfig, value, ref _selectedTestConfig, UnselectTestConfig, SelectTestConfig); }
        }


        /// <summary>
        /// Public entry point for changing the selection. A null item clears it.
        /// </summary>
        public void ChangeSelectedTestConfig(TestConfigViewModel2 item)
        {
            SelectedTestConfig = item;
        }

        private void UnselectTestConfig(TestConfigViewModel2 viewModel)
        {
            if (viewModel != null)
                viewModel.IsSelected = false;
        }

        private void SelectTestConfig(TestConfigViewModel2 viewModel)
        {
            if (viewModel == null)
                return;

            // Besides setting the flag, records the key under its connector kind. Anything other
            // than SingleFiber or Transceiver is stored as multi-fiber, so a later list assignment
            // can restore it.
            viewModel.IsSelected = true;

            if (viewModel.Connector == Ralsanex.Fip.Models.ConnectorType.SingleFiber)
                _selectedtestConfigSf = viewModel.Key;
            else if (viewModel.Connector == Ralsanex.Fip.Models.ConnectorType.Transceiver)
                _selectedtestConfigTrans = viewModel.Key;
            else
                _selectedtestConfigMf = viewModel.Key;
        }

        private void InitializeTestConfigurations()
        {
            // Assigns through the setter so the list notification and selection callbacks fire,
            // instead of setting the field directly.
            TestConfigurationsList = CreateTestConfigurations();
        }
    }
}
