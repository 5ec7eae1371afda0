/*
 * Cancels an MPO capture in progress. Execute shows an OperationCanceling message, raises
 * CanExecuteChanged, and queues the cancel work off the UI thread. That work cancels the capture
 * parameters and then the capture process view model, and finally completes the message.
 * Capture-state changes on the measure info only re-raise CanExecuteChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class CancelMpoCaptureCommand : ICommand, ITextCommand
    {

        private readonly IUserMessageHandler _userMessageViewModel;
        private readonly IMeasureInfo _measureInfo;
        private readonly ConnectionInfoBase _connectionInfo;
        private readonly MpoCaptureProcessViewModel _captureProcessViewModel;
        private UserMessageDetail _cancellingProgress;
        
        public string Text { get; private set; }

        public event EventHandler CanExecuteChanged = (a, b) => { };

        public CancelMpoCaptureCommand(IUserMessageHandler userMessageViewModel, IMeasureInfo measureInfo,
            ConnectionInfoBase connectionInfo, MpoCaptureProcessViewModel captureProcessViewModel)
        {
            _measureInfo = measureInfo;
            _connectionInfo = connectionInfo;
            _userMessageViewModel = userMessageViewModel;
            _captureProcessViewModel = captureProcessViewModel;
            Text = Resources.Properties.Fip.Resources.Cancel;
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        public bool CanExecute(object parameter)
        {
            // All three conditions must hold: no cancel pending, capture parameters present, and
            // autofocus supported and switched on. The capture state itself is not checked here.
            if (_cancellingProgress != null || _measureInfo.CaptureParameters == null || !IsCancelCaptureSupported())
                return false;
            return true;
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;
            // The message is set and CanExecuteChanged raised on the calling thread before the
            // work is queued, so a second Execute is rejected by CanExecute while the cancel runs.
            _cancellingProgress = UserMessageDetail.CreateMessage(UserMessageType.OperationCanceling);
            CanExecuteChanged.Invoke(this, EventArgs.Empty);

            _userMessageViewModel.SetMessage(_cancellingProgress);
            TaskRunner.Current.RunNotOnUiThread(CancelCapture);
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised on whatever thread fired PropertyChanged, with no marshalling.
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
                CanExecuteChanged.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs off the UI thread and cancels the capture parameters before the view model. The
        /// null guard skips completion when no message is pending.
        /// </summary>
        private void CancelCapture()
        {
            _measureInfo.CaptureParameters.Cancel();
            _captureProcessViewModel.CancelCapture();
            if (_cancellingProgress == null) return;
            _userMessageViewModel.CompleteMessage(_cancellingProgress);
            _cancellingProgress = null;
        }

        public bool IsCancelCaptureSupported()
        {
            var fipHandle = _connectionInfo.FipHandle;
            // Cancel is offered only when the probe supports autofocus and its autofocus control
            // is on.
            return fipHandle.Capability.SupportAutoFocus && fipHandle.Controls.AutoFocus;
        }
    }
}
