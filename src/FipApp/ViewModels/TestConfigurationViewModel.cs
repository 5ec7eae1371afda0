/*
 * Shows the test configuration selected in the tests subject's current modification, plus key
 * orientation and fiber arrangement when its connector passes IsMf. The constructor fills the
 * values once and then listens to three sources: a change of the selected test, any change on
 * NewTestInfo, and any change on the configurations object. A selected-test change or a
 * configurations change runs Refresh, while a NewTestInfo change only rewrites the displayed
 * configuration text. When no configuration with a non-empty key is selected, the entry is hidden.
 */
using System.ComponentModel;

using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;

namespace FipApp.ViewModels
{
	internal class TestConfigurationViewModel : TestInfoEntryViewModel<string>
	{
		private string _selectedTestConfig;
		private string _selectedKeyOrientation;
		private string _selectedFiberArrangement;
		private bool _mfInfoIsVisible;

		public static readonly string PropertySelectedTestConfig = nameof(SelectedTestConfig);
		public static readonly string PropertySelectedKeyOrientation = nameof(SelectedKeyOrientation);
		public static readonly string PropertySelectedFiberArrangement = nameof(SelectedFiberArrangement);
		public static readonly string PropertyMfInfoIsVisible = nameof(MfInfoIsVisible);

		private readonly TestsSubject _testsSubject;
		/// <summary>
		/// Configurations of the current modification. On each selected-test change it is replaced,
		/// and its PropertyChanged handler moves to the new instance.
		/// </summary>
		private TestConfigurationsBase _testConfigurationsBase;

		public TestConfigurationViewModel(TestsSubject testsSubject) : base(Ralsanex.Fip.Resources.Properties.Fip.Resources.TestConfiguration)
		{
			_testsSubject = testsSubject;
			// This runs before any subscription, so the first values come straight from the
			// current state rather than from an event.
			ChangeSelectedTest();
			_testsSubject.PropertyChanged += TestsSubjectOnPropertyChanged;
			_testsSubject.NewTestInfo.PropertyChanged += NewTestInfo_PropertyChanged;
		}

		private void NewTestInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change on NewTestInfo, whatever its name, updates only
			// SelectedTestConfig. Key orientation and fiber arrangement are left as they were.
			ChangeSelectedTestConfigValue((NewTestInfo)sender);
		}

		private void TestsSubjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == TestsSubject.PropertySelectedTest)
			{
				ChangeSelectedTest();
			}
		}

		private void ChangeSelectedTest()
		{
			// The handler on the old configurations object is removed first, so that object no
			// longer drives Refresh once another test is selected.
			if (_testConfigurationsBase != null)
			{
				_testConfigurationsBase.PropertyChanged -= TestConfigurationsBaseOnPropertyChanged;
			}
			_testConfigurationsBase = _testsSubject.CurrentModification.TestConfigurations;
			// Refresh runs before the handler is attached to the new object. A null configurations
			// object makes it hide the entry and return early.
			Refresh();
			if (_testConfigurationsBase != null)
			{
				_testConfigurationsBase.PropertyChanged += TestConfigurationsBaseOnPropertyChanged;
			}
		}

		private void TestConfigurationsBaseOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Refresh();
		}

		public string SelectedTestConfig
		{
			get => _selectedTestConfig;
			private set => ChangeProperty(PropertySelectedTestConfig, value, ref _selectedTestConfig);
		}

		public string SelectedKeyOrientation
		{
			get => _selectedKeyOrientation;
			private set => ChangeProperty(PropertySelectedKeyOrientation, value, ref _selectedKeyOrientation);
		}

		public string SelectedFiberArrangement
		{
			get => _selectedFiberArrangement;
			private set => ChangeProperty(PropertySelectedFiberArrangement, value, ref _selectedFiberArrangement);
		}

		public bool MfInfoIsVisible
		{
			get => _mfInfoIsVisible;
			private set => ChangeProperty(PropertyMfInfoIsVisible, value, ref _mfInfoIsVisible);
		}

		/// <summary>
		/// Nothing is chained here, because this entry follows the tests subject rather than
		/// CurrentTest.
		/// </summary>
		protected override void ChainCurrentTestProperties()
		{
		}

		protected override void UnchainCurrentTestProperties()
		{
		}

        private void Refresh()
        {
            if (!ChangeSelectedTestConfigValue(_testsSubject.NewTestInfo))
            {
                return;
            }

            // This value is non-null here, because ChangeSelectedTestConfigValue only returns true
            // when both the configurations object and its SelectedTestConfig exist.
            var currentTestConfig = _testConfigurationsBase.SelectedTestConfig;
            // This reverses the hiding done by an earlier call that found no valid configuration.
            IsVisible = true;

            // For a connector that passes IsMf, the key orientation becomes the localized key-up
            // or key-down text, chosen by IsKeyUp, and the fiber arrangement becomes its name.
            // Otherwise both values are cleared and their row is hidden.
            if (currentTestConfig.Connector.IsMf())
            {
                SelectedKeyOrientation = currentTestConfig.IsKeyUp
                    ? Ralsanex.Fip.Resources.Properties.Fip.Resources.KeyUp
                    : Ralsanex.Fip.Resources.Properties.Fip.Resources.KeyDown;
                SelectedFiberArrangement = currentTestConfig.FiberArrangement.GetName();
                MfInfoIsVisible = true;
            }
            else
            {
                MfInfoIsVisible = false;
                SelectedKeyOrientation = null;
                SelectedFiberArrangement = null;
            }
        }

        /// <summary>
        /// Returns false and hides the entry when there is no configurations object, no selected
        /// configuration or an empty key. Otherwise it sets SelectedTestConfig and returns true,
        /// leaving IsVisible unchanged for the caller to decide.
        /// </summary>
        private bool ChangeSelectedTestConfigValue(NewTestInfo newTestInfo)
        {
            // The connection service is fetched from the container on every call, not cached.
            var connectionService = CmaxApi.Current.Container.Get<IConnectionService>();
            var selectedTestConfig = _testConfigurationsBase?.SelectedTestConfig;
            if (selectedTestConfig == null || string.IsNullOrEmpty(selectedTestConfig.Key))
            {
                IsVisible = false;
                return false;
            }

            // The configuration's own name is shown when the connection's FipHandle capability is
            // Empty or supports analysis. For example, a non-empty capability with SupportAnalysis
            // false shows the connector string instead.
            if (connectionService.ConnectionInfo.FipHandle.Capability == FipCapabilityBase.Empty ||
                connectionService.ConnectionInfo.FipHandle.Capability.SupportAnalysis)
            {
                SelectedTestConfig = selectedTestConfig.Name;
            }
            else
            {
                SelectedTestConfig = selectedTestConfig.Connector.AsString();
            }
            return true;
        }

        /// <summary>
        /// Value is always null. This entry exposes its content through the Selected properties and
        /// MfInfoIsVisible.
        /// </summary>
        public override string Value => null;

    }
}
