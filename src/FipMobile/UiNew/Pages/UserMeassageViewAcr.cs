/*
 * Shows user messages through Acr.UserDialogs: progress as percent or loading dialogs, alerts and
 * confirms with a cancellation token, and toasts. A lock guards the progress dialog between show,
 * update and hide. The time a progress dialog appears is recorded so that a message completing
 * under one second after it appears gets a pause before the base class removes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Mvvm;

namespace FipMobile.UiNew.Pages
{
    internal class UserMeassageViewAcr : UserMessageView
    {
        /// <summary>
        /// Open progress or loading dialog; set and cleared under _progressLock.
        /// </summary>
        private IProgressDialog _progress;
        /// <summary>
        /// Environment.TickCount at the moment the last progress dialog was shown.
        /// </summary>
        private int _progressTick;
        private readonly object _progressLock;
        /// <summary>
        /// Created per alert or confirm so removal can dismiss the open dialog; disposed and
        /// cleared on every removal.
        /// </summary>
        private CancellationTokenSource _messageCancelationToken;

        public UserMeassageViewAcr(IUserMessageHandler viewModel) : base(viewModel)
        {
            _progressLock = new object();
        }

        /// <summary>
        /// Four combinations: a defined progress gives a percent dialog, an undefined one a loading
        /// spinner, and only cancellable messages get a cancel button wired to CancelProgress.
        /// </summary>
        protected override void ShowProgress(UserMessageDetail message)
        {
            lock (_progressLock)
            {
                if (message.CanCancel)
                {
                    string cancelButtonText = GetText(MessageType.Cancel);
                    if (message.IsProgressDefined)
                    {
                        _progress = UserDialogs.Instance.Progress(message.Title, CancelProgress, cancelButtonText);
                    }
                    else
                    {
                        _progress = UserDialogs.Instance.Loading(message.Title, CancelProgress, cancelButtonText);
                    }

                }
                else
                {
                    if (message.IsProgressDefined)
                    {
                        _progress = UserDialogs.Instance.Progress(message.Title);
                    }
                    else
                    {
                        _progress = UserDialogs.Instance.Loading(message.Title);
                    }
                }

                _progressTick = Environment.TickCount;
            }
        }

        /// <summary>
        /// Progress dialogs are hidden directly; for alerts and confirms, cancelling the token is
        /// what closes the dialog, and WaitAnswer then returns the default answer.
        /// </summary>
        protected override void RemoveDisplayedMessageInternal(bool isProgress, bool cancel)
        {
            if (isProgress)
            {
                lock (_progressLock)
                {
                    _progress.Hide();
                    _progress = null;
                }
            }
            else
            {
                if (cancel)
                {
                    _messageCancelationToken?.Cancel();
                }
            }

            _messageCancelationToken?.Dispose();
            _messageCancelationToken = null;
        }

        /// <summary>
        /// Only a percent dialog takes progress values; exceptions are logged so a failed update
        /// does not escape the UI thread callback.
        /// </summary>
        protected override void TryChangeProgress()
        {
            try
            {
                lock (_progressLock)
                {
                    if (_progress != null && _displayedMessage.IsProgressDefined)
                    {
                        _progress.PercentComplete = _displayedMessage.Progress;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        protected override void Toast(string message)
        {
            var toastConfig = new ToastConfig(message);
            // Shown for 5000 ms.
            toastConfig.SetDuration(5000);
            toastConfig.SetBackgroundColor(Color.DimGray);
            UserDialogs.Instance.Toast(toastConfig);
        }

        protected override Task AlertInternal(UserMessageType messageType, string message, string title, string buttonText)
        {
            _messageCancelationToken = new CancellationTokenSource();
            return UserDialogs.Instance.AlertAsync(message, title, buttonText, _messageCancelationToken.Token);
        }

        protected override Task<bool> ConfirmInternal(string title, string message, string oktext, string canceltext)
        {
            _messageCancelationToken = new CancellationTokenSource();
            return UserDialogs.Instance.ConfirmAsync(message, title, oktext, canceltext, _messageCancelationToken.Token);
        }

        /// <summary>
        /// Example: shown at tick 5000 and completed at tick 5400 gives 400, under 1000, so the
        /// thread sleeps a full second before removal.
        /// </summary>
        protected override void DisplayedMessageOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserMessageDetail.PropertyCompleted)
            {
                if (_displayedMessage.Completed)
                {
                    int shownInTicks = Environment.TickCount - _progressTick;
                    if (shownInTicks < 1000)
                    {
                        TaskRunner.Current.Sleep(1000);
                    }
                }
            }
            base.DisplayedMessageOnPropertyChanged(sender, e);
        }
    }
}
