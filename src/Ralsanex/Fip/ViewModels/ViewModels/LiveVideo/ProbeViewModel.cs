/*
 * Assembles the probe screen from child view models and commands obtained from the factories, and
 * routes each new sample to them. After a handle change or a test change, the first sample only
 * seeds brightness; later samples update focus, battery, malfunction codes and the autofocus
 * timeout. A handle change or test change also hides the probe controls. Dispose calls the base
 * first, then releases the tests binder and unsubscribes from the connection and sample sources.
 */
using System.ComponentModel;
using System.Windows.Input;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.LiveVideo
{
    public class ProbeViewModel : BaseViewModel
    {
        public static readonly string PropertyDisplayProbeControls = "DisplayProbeControls";
        public static readonly string PropertyBattery = "Battery";
        public static readonly string PropertyAutoAnalysisCommand = "AutoAnalysisCommand";
        public static readonly string PropertyAutoCaptureCommand = "AutoCaptureCommand";
        public static readonly string PropertyAutoCenterCommand = "AutoCenterCommand";
        public static readonly string PropertyAutoFocusCommands = "AutoFocusCommand";
        public static readonly string PropertyBrightness = "Brightness";
        public static readonly string PropertyLiveVideo = "LiveVideo";
        public static readonly string PropertyDisconnectCommand = "DisconnectCommand";
        public static readonly string PropertyCaptureCommand = "CaptureCommand";
        public static readonly string PropertyOpenConfigurationAnalysisCommand = "OpenConfigurationAnalysisCommand";

        private readonly ConnectionInfo _connectionInfo;
        private readonly ProbeErrorViewModel _probeErrorViewModel;
        private readonly SampleSubject _sampleSubject;
        private readonly TestsBinder _testsBinder;
        private bool _displayProbeControls;

        public LiveVideoViewModel LiveVideo { get; private set; }

        public FocusViewModel Focus { get; private set; }

        public BatteryViewModel Battery { get; private set; }

        public BrightnessViewModel Brightness { get; private set; }

        public FipAutoAnalysisCommand AutoAnalysisCommand { get; private set; }

        public FipAutoCaptureCommand AutoCaptureCommand { get; private set; }

        public FipAutoCenterCommand AutoCenterCommand { get; private set; }

        public FipAutoFocusCommand AutoFocusCommand { get; private set; }

        public FipCaptureButtonCommand CaptureCommand { get; private set; }

        public ICommand DisconnectCommand { get; private set; }

        public ICommand ToogleDisplayProbeControlsCommand { get; private set; }

        /// <summary>
        /// Null means no sample has been seen since the last handle or test change; RefreshSample
        /// uses it to spot the first one.
        /// </summary>
        private FipSample _firstSample;
        /// <summary>
        /// Last seen timeout flag, kept so that only transitions trigger OnAutoFocusTimeoutChanged.
        /// </summary>
        private bool _autoFocusTimeout;

        public ProbeViewModel(ConnectionInfo connectionInfo, ViewModelFactory viewModelFactory, CommandFactory commandFactory, SampleSubject sampleSubject, TestsBinder testsBinder)
        {
            _connectionInfo = connectionInfo;
            _probeErrorViewModel = viewModelFactory.GetViewModel<ProbeErrorViewModel>();

            _sampleSubject = sampleSubject;
            _testsBinder = testsBinder;

            LiveVideo = viewModelFactory.GetViewModel<LiveVideoViewModel>();

            Focus = viewModelFactory.GetViewModel<FocusViewModel>();
            Battery = viewModelFactory.GetViewModel<BatteryViewModel>();
            Brightness = viewModelFactory.GetViewModel<BrightnessViewModel>();

            AutoAnalysisCommand = commandFactory.GetCommand<FipAutoAnalysisCommand>();
            AutoCaptureCommand = commandFactory.GetCommand<FipAutoCaptureCommand>();
            AutoCenterCommand = commandFactory.GetCommand<FipAutoCenterCommand>();
            AutoFocusCommand = commandFactory.GetCommand<FipAutoFocusCommand>();
            CaptureCommand = commandFactory.GetCommand<FipCaptureButtonCommand>();
            DisconnectCommand = commandFactory.GetCommand<DisconnectCommand>();
            // Each execution flips the current visibility, so two presses return the controls to
            // their previous state.
            ToogleDisplayProbeControlsCommand = new DelegateCommand(() => DisplayProbeControls = !DisplayProbeControls);

            _connectionInfo.PropertyChanged += ConnectionInfoOnPropertyChanged;
            _sampleSubject.PropertyChanged += SampleSubjectOnPropertyChanged;
            // The binder calls SubjectChange whenever the current test switches.
            _testsBinder.Initialize(SubjectChange);
        }

        public override void Dispose()
        {
            base.Dispose();

            _testsBinder.Dispose();
            _connectionInfo.PropertyChanged -= ConnectionInfoOnPropertyChanged;
            _sampleSubject.PropertyChanged -= SampleSubjectOnPropertyChanged;
        }

        public bool DisplayProbeControls
        {
            get { return _displayProbeControls; }
            set { ChangeProperty(PropertyDisplayProbeControls, value, ref _displayProbeControls); }
        }

        private void ConnectionInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConnectionInfoBase.PropertyFipHandle)
            {
                // A new or lost handle starts the screen fresh: controls hidden and the next
                // sample treated as the first.
                DisplayProbeControls = false;
                _firstSample = null;
            }
        }

        private void SampleSubjectOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SampleSubject.PropertySample)
            {
                RefreshSample(_sampleSubject.Sample);
            }
        }

        private void RefreshSample(FipSample sample)
        {
            // Runs before the null check, so live video start and stop follow every sample
            // notification, even a null one.
            LiveVideo.RefreshLiveVideoState();

            if (sample == null)
                return;

            // The first sample only seeds brightness; focus, battery and errors begin with the
            // next one.
            if (_firstSample == null)
            {
                _firstSample = sample;
                Brightness.UpdateSample(sample);
                return;
            }

            if (_connectionInfo.FipHandle.IsValid)
            {
                // Focus is not updated in power-save mode, nor while the current test is a saved
                // measure.
                if (!_connectionInfo.FipHandle.Controls.PowerSaveMode && !(_testsBinder.CurrentTest is SavedMeasureTest))
                {
                    Focus.UpdateFocus(sample.Focus, sample.FocusQuality, sample.FocusMax, sample.AutoFocusInProgress);
                }

                if (_connectionInfo.FipHandle.Descriptor.Mode == FipMode.Mpo)
                {
                    // Always full battery in MPO mode because the MPO probe is externally powered
                    Battery.UpdateBattery(100, true, false);
                }
                else
                {
                    Battery.UpdateBattery(sample.BatteryLevel, sample.BatteryRecharging, sample.IsBatteryLevelCritical);
                }
            }

            // Malfunction codes and the timeout flag are passed on even when the handle is
            // invalid.
            _probeErrorViewModel.UpdateSample(sample.Malfunction);
            SetAutoFocusTimeout(sample.AutoFocusTimeout);
        }

        private void SetAutoFocusTimeout(bool autoFocusTimeout)
        {
            // Only a change of the flag acts, so repeated samples with the same timeout value do
            // nothing.
            if (_autoFocusTimeout != autoFocusTimeout)
            {
                _autoFocusTimeout = autoFocusTimeout;
                OnAutoFocusTimeoutChanged();
            }
        }

        private void OnAutoFocusTimeoutChanged()
        {
            // Only the switch to true shows the controls; when the timeout clears, the controls
            // are left as they are.
            if (_autoFocusTimeout)
            {
                // When the auto focus timeout occurs the probe brightness is under its minimal value, so we need to display
                // the brightness control with the probe controls after the timeout is occured
                DisplayProbeControls = true;
            }
        }

        /// <summary>
        /// A test switch resets the same state as a handle change, so the next sample re-seeds
        /// brightness.
        /// </summary>
        private void SubjectChange(FipTest oldTest, FipTest newTest)
        {
            _firstSample = null;
            DisplayProbeControls = false;
        }
    }
}
