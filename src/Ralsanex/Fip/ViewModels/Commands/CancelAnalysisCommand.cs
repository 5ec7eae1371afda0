/*
 * Cancels a running analysis capture and tracks the cancel with a user message. While the message
 * is pending the command cannot execute. The command listens to capture-state changes on the
 * measure info, completes the message once capture leaves Live, and raises CanExecuteChanged on
 * the UI thread after each such change.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.Commands
{
    public class CancelAnalysisCommand : ICommand, ITextCommand
    {
        /// <summary>
        /// The backing delegate starts with an empty handler, so Invoke never meets null. The
        /// public event forwards add and remove to this delegate.
        /// </summary>
        private event EventHandler _canExecuteChanged = (a, b) => { };
        
        private readonly IMeasureInfo _measureInfo;
        private readonly IUserMessageHandler _userMessageViewModel;
        private UserMessageDetail _cancellingProgress;

        public event EventHandler CanExecuteChanged
        {
            add => _canExecuteChanged += value;
            remove => _canExecuteChanged -= value;
        }

        public string Text { get; private set; }

        public CancelAnalysisCommand(IMeasureInfo measureInfo, IUserMessageHandler userMessageViewModel)
        {
            Text = Resources.Properties.Fip.Resources.Cancel;
            
            _measureInfo = measureInfo;
            _userMessageViewModel = userMessageViewModel;
            _measureInfo.PropertyChanged += MeasureInfoOnPropertyChanged;
        }

        private void MeasureInfoOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == MeasureInfoBase.PropertyCaptureState)
                CheckCaptureState();
        }

        #region ICommand
        
        public bool CanExecute(object parameter)
        {
            // Blocked while a cancel message is pending. Otherwise execution is allowed only in
            // the Referential or Live capture state.
            if (_cancellingProgress != null)
                return false;
            return _measureInfo.CaptureState == CaptureState.Referential || _measureInfo.CaptureState == CaptureState.Live;
        }

        public void Execute(object parameter)
        {
            var captureParameters = _measureInfo.CaptureParameters;
            // A missing CaptureParameters makes Execute a no-op even when CanExecute returns true.
            if (!CanExecute(parameter) || captureParameters == null)
                return;
            
            _cancellingProgress = UserMessageDetail.CreateMessage(UserMessageType.OperationCanceling);
            // Raised before the message is shown and the cancel is requested, so bound controls
            // see CanExecute turn false at once.
            _canExecuteChanged.Invoke(this, EventArgs.Empty);

            _userMessageViewModel.SetMessage(_cancellingProgress);
            captureParameters.Cancel();
        }

        #endregion

        private void CheckCaptureState()
        {
            // The pending message completes when the capture state is anything but Live, including
            // Referential. Clearing it makes the command executable again.
            if (_cancellingProgress != null && _measureInfo.CaptureState != CaptureState.Live)
            {
                _userMessageViewModel.CompleteMessage(_cancellingProgress);
                _cancellingProgress = null;
            }
            
            // Raised on every capture-state change, even with no cancel pending, and always
            // marshalled onto the UI thread through TaskRunner.
            TaskRunner.Current.RunOnUiThread(() => _canExecuteChanged.Invoke(this, EventArgs.Empty));
        }
        
    }
}
