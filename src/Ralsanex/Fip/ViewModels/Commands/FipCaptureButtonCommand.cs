/*
 * Drives capture from the on-screen button or from the probe's physical button, which is read from
 * each new sample. Each sample refreshes Enabled through CanCapture and tracks whether auto focus
 * is running. If the button was pressed, the press is cleared and Execute(true) runs. Execute
 * disables the command and runs Capture on the task runner. Capture drops sample captures flagged
 * for dismissal, shows a message for MpoX connectors without MfReady, and otherwise hands off to
 * the probe controller while CaptureInProgress is true. Value changes on the three auto commands
 * set or clear the dismissal flag.
 */
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Extensions;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class FipCaptureButtonCommand: ValidStateCommand
    {
        public static string PropertyCaptureInProgress = "CaptureInProgress";
        private readonly FipAutoCenterCommand _autoCenterCommand;
        private readonly FipAutoFocusCommand _autoFocusCommand;
        private readonly FipAutoCaptureCommand _autoCaptureCommand;
        private readonly ConnectionInfo _connectionInfo;
        private readonly IMeasureInfo _measureInfo;
        private readonly IProbeController _captureObserver;
        private readonly SampleSubject _sampleSubject;
        private readonly IUserMessageHandler _userMessage;
        /// <summary>
        /// The last auto-focus state seen in a sample; a change raises CanExecuteChanged.
        /// </summary>
        private bool _autoFocusInProgress;
        /// <summary>
        /// Set when auto capture turns off while auto focus runs on a non-MF connector. The next
        /// capture consumes it and is dropped if it came from a sample.
        /// </summary>
        private bool _dismissAutoCapture;

        public FipCaptureButtonCommand(ConnectionInfo connectionInfo, IMeasureInfo measureInfo, CommandFactory commandFactory, IProbeController captureObserver, SampleSubject sampleSubject)
        {
            _connectionInfo = connectionInfo;
            _measureInfo = measureInfo;
            _captureObserver = captureObserver;
            _sampleSubject = sampleSubject;

            _userMessage = commandFactory.Get<IUserMessageHandler>();
            _autoCenterCommand = commandFactory.GetCommand<FipAutoCenterCommand>();
            _autoFocusCommand = commandFactory.GetCommand<FipAutoFocusCommand>();
            _autoCaptureCommand = commandFactory.GetCommand<FipAutoCaptureCommand>();
            _autoCenterCommand.PropertyChanged += AutoCommandOnPropertyChanged;
            _autoFocusCommand.PropertyChanged += AutoCommandOnPropertyChanged;
            _autoCaptureCommand.PropertyChanged += AutoCommandOnPropertyChanged;

            Text = Resources.Properties.Fip.Resources.Capture;
            _sampleSubject.PropertyChanged += SampleSubjectOnPropertyChanged;
        }

        public override void Dispose()
        {
            base.Dispose();
            _autoCenterCommand.PropertyChanged -= AutoCommandOnPropertyChanged;
            _autoFocusCommand.PropertyChanged -= AutoCommandOnPropertyChanged;
            _autoCaptureCommand.PropertyChanged -= AutoCommandOnPropertyChanged;
            _sampleSubject.PropertyChanged -= SampleSubjectOnPropertyChanged;
        }

        bool _captureInProgress;

        public bool CaptureInProgress
        {
            get { return _captureInProgress; }
            // Each change also raises CanExecuteChanged through ch.
            private set { this.ChangeProperty(PropertyCaptureInProgress, value, ref _captureInProgress, null, x=>ch(x)); }
        }

        public override bool CanExecute(object parameter)
        {
            // While a measure transaction is in progress nothing can run, whatever the base would
            // allow.
            if (_measureInfo != null && _measureInfo.TransactionInProgress)
                return false;

            return base.CanExecute(parameter);
        }

        public override void Execute(object parameter)
        {
            var fromSample = false;
            // A non-null parameter must be a bool; true marks a capture requested by the probe's
            // button.
            if (parameter != null) {
                fromSample = (bool)parameter;
            }

            // A disabled command still captures for a sample-triggered request if CanCapture
            // holds; button requests stop here.
            if (!Enabled) {
                if (!fromSample || !CanCapture())
                    return;
            }

            // Disabled before the background run, so later button requests are refused until the
            // state is refreshed.
            Enabled = false;
            Mvvm.TaskRunner.Current.Run(() => Capture(fromSample));
        }

        protected void Capture(bool fromSample)
        {
            // Any capture consumes the flag, but only a sample-triggered one is dropped. Because
            // the flag is cleared here, the DismissAutoCapture check below finds it false unless
            // it was set again in between.
            if (_dismissAutoCapture) {
                _dismissAutoCapture = false;
                if (fromSample)
                {
                    return;
                }
            }

            if (DismissAutoCapture(fromSample))
                return;

            if (_connectionInfo.FipHandle.Connector == ConnectorType.MpoX && !_connectionInfo.FipHandle.Compatibility.MfReady) {
                var m = UserMessageDetail.CreateMessage(UserMessageType.Information);
                m.Message = Resources.Properties.Fip.Resources.MfTransceiverNotSupported;
                _userMessage.SetMessage(m);
                return;
            }

            // The finally block resets this even if the controller throws, so CanCapture can
            // succeed again.
            CaptureInProgress = true;
            try
            {
                _captureObserver.Capture(fromSample);
            }
            finally
            {
                CaptureInProgress = false;
            }
        }

        protected bool DismissAutoCapture(bool fromSample)
        {
            if(_dismissAutoCapture) {
                _dismissAutoCapture = false;
                if(fromSample)
                    return true;
            }
            return false;
        }

        private void SampleSubjectOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == SampleSubject.PropertySample)
                RefreshSample(_sampleSubject.Sample);
        }

        private void RefreshSample(FipSample sample)
        {
            if (sample == null)
                return;
            // CanExecuteChanged is raised only when the auto-focus state actually changes.
            if(_autoFocusInProgress != sample.AutoFocusInProgress) {
                _autoFocusInProgress = sample.AutoFocusInProgress;
                RaiseCanExecuteChanged();
            }

            EnableState();
            // The press is cleared in both branches, so one press triggers at most one capture and
            // is not kept for later.
            if (sample.CaptureButtonPressed) {
                if(CanCapture()) {
                    sample.DismissCaptureButton();
                    Execute(true);
                } else
                    sample.DismissCaptureButton();
            }
        }

        protected override void EnableState()
        {
            Enabled = CanCapture();
        }

        protected virtual bool CanCapture()
        {
            return !CaptureInProgress && _captureObserver.CanCapture(_sampleSubject.Sample);
        }

        private void ch(bool x)
        {
            RaiseCanExecuteChanged();
        }

        private void AutoCommandOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts to Value changes from any of the three auto commands, but decides from the
            // auto-capture value alone.
            if (e.PropertyName == FipAutoCommand.PropertyValue) {
                if (!_autoCaptureCommand.Value) {
                    DismissAutoCapture();
                } else
                    _dismissAutoCapture = false;
            }
        }

        private void DismissAutoCapture()
        {
            var fipInfo = _connectionInfo.FipHandle;
            // MF connectors never set the flag.
            if (_autoFocusInProgress && !fipInfo.Connector.IsMf())
                _dismissAutoCapture = true;
        }
    }
}
