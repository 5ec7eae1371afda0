/*
 * Decides whether the test-configuration modal may be opened, and re-evaluates that whenever the
 * measure info changes or the current test's state or result changes. Both subscriptions call the
 * inherited RefreshState, and EnableState computes Enabled. EnableState starts from a platform
 * default and enables the command when disconnected or when the handle is invalid. When the
 * connected device supports analysis, it blocks saved tests that have no result and unsaved tests
 * that have a measure pending. A final check disables saved tests whose selected configuration key
 * is null.
 */
using FipApp.States;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Mvvm;

namespace FipApp.Commands
{
    internal class OpenConfigurationPageCommand : OpenModalPageCommand
    {
        private readonly TestsBinder _testsBinder;
        private readonly IConnectionService _connectionService;
        private readonly IMeasureInfo _measureInfo;
        /// <summary>
        /// True only on mobile platforms and used as the starting value in EnableState, so on other
        /// platforms a connected device without analysis support leaves the command disabled.
        /// </summary>
        private readonly bool _defaultEnableState;

        public OpenConfigurationPageCommand(ApplicationStatesSubject applicationStates, IMeasureInfo measureInfo, TestsBinder testsBinder,
                                            IConnectionService connectionService)
            : base(applicationStates, ModalState.TestConfig, Ralsanex.Fip.Resources.Properties.Fip.Resources.TestConfiguration)
        {
            _measureInfo = measureInfo;
            _testsBinder = testsBinder;
            _connectionService = connectionService;

            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
            // The callback receives the names of properties changed on the current test, and only
            // state and result changes cause a refresh.
            _testsBinder.Initialize(OnCurrentTestPropertyChanged);

            if (RunningDevice.Current.PlatformType.IsMobile())
                _defaultEnableState = true;
        }

        private void MeasureInfoOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RefreshState();
        }

        private void OnCurrentTestPropertyChanged(string propertyName)
        {
            if (
                propertyName == FipTest.PropertyState
                ||
                propertyName == FipTest.PropertyResult
                )
            {
                RefreshState();
            }
        }

        protected override void EnableState()
        {
            FipTest test = _testsBinder.CurrentTest;
            // Without a current test the command is disabled whatever the connection state.
            if (test == null)
            {
                Enabled = false;
                return;
            }

            //default
            bool enabled = _defaultEnableState;

            // Being disconnected, or connected with an invalid handle, enables the command, though
            // the saved-test check below can still turn it off.
            if (ApplicationStates.ApplicationState == ApplicationState.Disconnected
                ||
                !_connectionService.ConnectionInfo.FipHandle.IsValid)
            {
                enabled = true;
            }
            else
            {
                // Without analysis support the platform default stands; for example, a connected
                // desktop with a valid handle gives false.
                if (_connectionService.ConnectionInfo.FipHandle.Capability.SupportAnalysis)
                {
                    bool isSaved = test is SavedMeasureTest;
                    bool hasResult = test.HasResult();
                    bool hasMeasure = _measureInfo.HasMeasureToProcess();

                    // A saved test without a result is disabled, and an unsaved test with a
                    // measure waiting to be processed is disabled; every other combination is
                    // enabled.
                    if (isSaved && !hasResult)
                    {
                        enabled = false;
                    }
                    else
                    {
                        if (!isSaved && hasMeasure)
                        {
                            enabled = false;
                        }
                        else
                            enabled = true;
                    }
                }
            }

            //check test config valid
            var savedTest = _testsBinder.CurrentTest as SavedMeasureTest;
            if (savedTest != null)
            {
                // This applies in every connection state, so a saved test whose selected
                // configuration Key is null stays disabled even while disconnected.
                if (savedTest.Measure.TestConfigurations.SelectedTestConfig.Key is null)
                    enabled = false;
            }

            Enabled = enabled;
        }
    }
}
