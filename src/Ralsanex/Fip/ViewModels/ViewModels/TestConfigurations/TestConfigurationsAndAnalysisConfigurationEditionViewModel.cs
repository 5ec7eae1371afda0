/*
 * Extends the analysis-configuration editor with a filtered list of the test configurations of the
 * test being modified. When the analysis configuration model changes, the list is re-filtered and
 * a selection is restored. The stored selected key is preferred, with the first entry as the
 * fallback. Picking a configuration in the list writes it back through
 * UpdateSelectedTestConfigKey. Save commits a changed selection first, then the base editor's
 * changes, then edits made in the list. The static GetFlagsPrivate computes the editor flags
 * before the base constructor runs.
 */
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.UserPreferences;
using System.ComponentModel;
using System.Linq;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    public class TestConfigurationsAndAnalysisConfigurationEditionViewModel: AnalysisConfigurationEditionViewModel
    {
        public static readonly string PropertyAnalysisConfigurationTitle = "AnalysisConfigurationTitle"; 
        /// <summary>
        /// Set once in the constructor from whether the probe supports analysis.
        /// </summary>
        public bool ShowSelectedTestConfigList { get; private set; }

        private string _analysisConfigurationTitle;
        public string AnalysisConfigurationTitle
        {
            get
            {
                return _analysisConfigurationTitle;
            }
            private set
            {
                 ChangeProperty(PropertyAnalysisConfigurationTitle, value, ref _analysisConfigurationTitle);
            }
        }

        public TestConfigurationsAndAnalysisConfigurationEditionViewModel(ConnectionInfo connectionInfo,
                                                                          IUserPreferencesStorage userPreferences,
                                                                          TestsSubject testsSubject,
                                                                          IUserMessageHandler userMessageHandler,
                                                                          UserPreferencesViewModel userPreferencesViewModel,
                                                                          IAnalyticsTracker analyticsTracker) :
            base(testsSubject,userPreferences,GetFlagsPrivate(connectionInfo,testsSubject), userPreferencesViewModel)
        {
            // CurrentModification is the test being edited. The list is built from its
            // configurations and filtered by the base class's AnalysisConfigurationModel.
            var fipTest = testsSubject.CurrentModification;
            TestConfigurationList = new TestConfigurationFilteredListViewModel(fipTest.TestConfigurations, AnalysisConfigurationModel, userMessageHandler, analyticsTracker);
            TestConfigurationList.PropertyChanged += TestConfigurationList_PropertyChanged;

            // An invalid handle counts as supporting analysis. So only a valid handle without
            // SupportAnalysis hides the selected list and switches to the alternative title.
            bool probeSupportsAnalysis = connectionInfo.FipHandle.Capability.SupportAnalysis || !(connectionInfo.FipHandle.IsValid);

            ShowSelectedTestConfigList = probeSupportsAnalysis;
            SetAnalysisConfTitleByProbeType(probeSupportsAnalysis);
        }

        private void TestConfigurationList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only non-null selections are written back. Clearing the selection leaves the stored
            // key unchanged.
            if (e.PropertyName == TestConfigurationListViewModel.PropertySelectedTestConfig && TestConfigurationList != null 
                && TestConfigurationList.SelectedTestConfig !=null)
            {
                UpdateSelectedTestConfigKey(TestsSubject.CurrentModification.TestConfigurations, TestConfigurationList.SelectedTestConfig.TestConfig);
            }
        }


        public TestConfigurationFilteredListViewModel TestConfigurationList { get; private set; }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == PropertyAnalysisConfigurationModel)
            {
                // Filtering runs first so the key lookup below only sees configurations that fit
                // the new model.
                TestConfigurationList.Filter(AnalysisConfigurationModel);
                var currentSelectedTestConfigKey = GetSelectedTestConfigKey();
                // Example: when the stored key no longer survives the filter, the first remaining
                // item is selected. When the filtered list is empty, null is passed and the
                // selection is cleared.
                var viewModel= TestConfigurationList.TestConfigurationsList.Find(tc => tc.Key == currentSelectedTestConfigKey);
                if (viewModel == null)
                    viewModel = TestConfigurationList.TestConfigurationsList.FirstOrDefault();
                
                TestConfigurationList.ChangeSelectedTestConfig(viewModel);
                refreshStorOnFirstFailUserPref();
            }
        }
 
        /// <summary>
        /// Returns true when something was saved. Each branch returns immediately, so a changed
        /// selection skips both base.Save and the list's dirty check.
        /// </summary>
        public override bool Save()
        {
            // Requires both the list's selection and the stored SelectedTestConfig to be non-null;
            // otherwise this line or the next throws NullReferenceException.
            var selectedTestConfig = TestConfigurationList.SelectedTestConfig.TestConfig;
            if (selectedTestConfig.Key != TestsSubject.CurrentModification.TestConfigurations.SelectedTestConfig.Key)
            {
                TestsSubject.CurrentModification.TestConfigurations.SelectedTestConfig = selectedTestConfig;
                SaveProtected();
                return true;
            }

            if (base.Save())
                return true;

            if (TestConfigurationList.IsDirty)
            {
                SaveProtected();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts from the base GetFlags. A TestFlowTest gets CanChangeConnector only when both
        /// single-fiber and transceiver selections exist, and it is never made ReadOnly. Any other
        /// test always gets CanChangeConnector and becomes ReadOnly once it has a result.
        /// </summary>
        public static AnalysisConfigurationViewModel.Flags GetFlagsPrivate(ConnectionInfo connectionInfo,TestsSubject testsSubject)
        {
            var fipTest = testsSubject.CurrentModification;

            var flags = GetFlags(connectionInfo, testsSubject);


            if (fipTest is TestFlowTest)
            {
                if (testsSubject.CurrentModification.TestConfigurations.SingleFiberSelectedTestConfig != null
                    && testsSubject.CurrentModification.TestConfigurations.TransceiverSelectedTestConfig != null)
                {
                    flags = flags | AnalysisConfigurationViewModel.Flags.CanChangeConnector;
                }
            }
            else
            {
                flags = flags | AnalysisConfigurationViewModel.Flags.CanChangeConnector;
            }

            if (fipTest.HasResult() && (!(fipTest is TestFlowTest)))
                flags = flags | AnalysisConfigurationViewModel.Flags.ReadOnly;

            return flags;
        }

        private void SetAnalysisConfTitleByProbeType(bool analysisSupported)
        {
            // Chooses the upper-cased title from whether the probe supports analysis.
            if(analysisSupported)
                AnalysisConfigurationTitle = Resources.Properties.Fip.Resources.AnalysisConfiguration.ToUpper();
            else
                AnalysisConfigurationTitle = Resources.Properties.Fip.Resources.AnalysisConfigurationFip415B.ToUpper();

        }
    }
}
