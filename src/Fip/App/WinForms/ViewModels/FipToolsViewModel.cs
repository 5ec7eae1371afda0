/*
 * Works out which probe tool controls are shown or enabled, from the current application state,
 * whether the connection has a valid probe handle, and the connector in the measure's test config.
 * The flags are recomputed when the test config changes or when the application moves to any state
 * other than Closed. The flag properties raise no notifications of their own. Instead, one
 * recomputation that changes any flag increments DisplayChangeCount once, so a view only needs to
 * watch that single property and then reread every flag.
 */
using System.ComponentModel;
using FipApp.States;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Fip.App.WinForms.ViewModels
{
    class FipToolsViewModel : BaseViewModel
    {
        /// <summary>
        /// Plain auto-properties with private setters; only UpdateDisplay writes them, and changes
        /// surface through DisplayChangeCount.
        /// </summary>
        public bool EnableFipControls { get; private set; }
        public bool DisplayFipControls { get; private set; }
        public bool DisplayFocus { get; private set; }
        public bool DisplayMpoConnector { get; private set; }
        public bool DisplayMpoCaptureSteps { get; private set; }
        public bool DisplayConnectorAssistant { get; private set; }
        private int _displayChangeCount;
        public static readonly string PropertyDisplayChangeCount = "DisplayChangeCount";

        private readonly ConnectionInfoBase _connectionInfo;
        private readonly IMeasureInfo _measureInfo;
        private readonly StatesBinder _statesBinder;

        public FipToolsViewModel(ConnectionInfoBase connectionInfo, IMeasureInfo measureInfo, StatesBinder statesBinder)
        {
            _connectionInfo = connectionInfo;
            _measureInfo = measureInfo;
            _statesBinder = statesBinder;
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
            // The binder invokes SubjectChange for state changes.
            _statesBinder.Initialize(SubjectChange);
        }

        /// <summary>
        /// Counts recomputations in which at least one flag changed; it is the only property here
        /// that goes through ChangeProperty.
        /// </summary>
        public int DisplayChangeCount
        {
            get => _displayChangeCount;
            private set => this.ChangeProperty(PropertyDisplayChangeCount, value, ref _displayChangeCount);
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other measure properties do not affect the flags and are ignored.
            if (e.PropertyName == MeasureInfoBase.PropertyTestConfig)
            {
                UpdateDisplay();
            }
        }

        private void SubjectChange(ApplicationStates oldStates, ApplicationStates newStates)
        {
            // A move to Closed leaves the flags as they were.
            if (newStates.ApplicationState != ApplicationState.Closed)
            {
                UpdateDisplay();
            }
        }

        private void UpdateDisplay()
        {
            // All new values are computed before any property is assigned, so the comparison below
            // sees the old values.
            var enableFipControls = _statesBinder.CurrentStates.IsProbeControlState();
            var displayFocus = _statesBinder.CurrentStates.IsFocusState();
            var test = _connectionInfo.FipHandleIsValid();
            var mpoConnector = IsMpoConnectorVisible();
            var mpoCapture = IsMpoCaptureStepsVisible();
            var connectorAssistant = IsConnectorAssistantVisible();

            // Must come before the assignments; comparing afterwards would always give false.
            // Example: if only DisplayFocus goes from false to true, changed is true and the count
            // goes from 3 to 4.
            bool changed = enableFipControls != EnableFipControls || test != DisplayFipControls || displayFocus != DisplayFocus
                           || mpoConnector != DisplayMpoConnector || mpoCapture != DisplayMpoCaptureSteps
                           || connectorAssistant != DisplayConnectorAssistant;
            EnableFipControls = enableFipControls;
            DisplayFipControls = test;   
            DisplayFocus = displayFocus;
            DisplayMpoConnector = mpoConnector;
            DisplayMpoCaptureSteps = mpoCapture;
            DisplayConnectorAssistant = connectorAssistant;
            if (changed)
            {
                // Incremented once per recomputation, however many flags changed.
                DisplayChangeCount++;
            }
        }

        private bool IsConnectorAssistantVisible()
        {
            // Checked first, so the test config is only read while the handle is valid.
            if (!_connectionInfo.FipHandleIsValid())
            {
                return false;
            }

            ITestConfig config = _measureInfo.Connector.TestConfig;
            // A missing config or a legacy micrometric config hides the assistant.
            return config != null && !config.IsLegacyMicrometric;
        }

        private bool IsMpoConnectorVisible()
        {
            var connector = GetCurrentConnector();

            // Disconnected always hides it. In LiveVideo only the exact
            // MpoFiberOptimizationSimplex connector shows it. In any other state, any connector
            // for which IsMf is true shows it.
            switch (_statesBinder.CurrentStates.ApplicationState)
            {
                case ApplicationState.Disconnected:
                    return false;
                case ApplicationState.LiveVideo:
                    return connector == ConnectorType.MpoFiberOptimizationSimplex;
                default:
                    return connector.IsMf();
            }
        }

        private bool IsMpoCaptureStepsVisible()
        {
            var connector = GetCurrentConnector();
            // Needs both a three-capture connector and the LiveVideo state.
            return connector.IsThreeCapture() 
                && _statesBinder.CurrentStates.ApplicationState == ApplicationState.LiveVideo;
        }

        private ConnectorType GetCurrentConnector()
        {
            var config = _measureInfo.Connector.TestConfig;
            // With no test config, ConnectorType.A is used, so the callers above never dereference
            // a null config.
            return config == default(ITestConfig) 
                ? ConnectorType.A 
                : config.Connector;
        }
    }
}
