/*
 * Turns the handler's current message into on-screen UI and reports the user's answer back to the
 * message. Each change of CurrentMessage is processed on the UI thread: the previous message is
 * removed, the new one is shown as progress or as a dialog, and the view subscribes to its
 * Completed and Progress changes. Dialogs store a UserMessageConfirmation that is awaited and
 * whose answer completes the message. Virtual hooks let a subclass supply the progress, toast and
 * dialog behavior.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.ViewModels.UserMessages;
using Ralsanex.Mvvm;
using FipApp.ViewModels;

namespace FipMobile.UiNew.Pages
{
    /// <summary>
    /// Must be disposed to drop the subscription to the handler.
    /// </summary>
    internal class UserMessageView : IDisposable
    {
        protected readonly IUserMessageHandler _viewModel;
        /// <summary>
        /// Message currently on screen; null when nothing is shown.
        /// </summary>
        protected UserMessageDetail _displayedMessage;
        /// <summary>
        /// Pending answer of the shown dialog; stays null for progress and toast messages.
        /// </summary>
        protected UserMessageConfirmation _messageConfirmation;

        /// <summary>
        /// Handles whatever message is current at construction before listening for later changes.
        /// </summary>
        public UserMessageView(IUserMessageHandler viewModel)
        {
            _viewModel = viewModel;
            HandleMessagePrivate();
            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        }

        public void Dispose()
        {
            _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserMessageViewModelBase.PropertyCurrentMessage)
            {
                HandleMessage();
            }
        }

        protected virtual void HandleMessage()
        {
            HandleMessagePrivate();
        }

        private void HandleMessagePrivate()
        {
            var message = _viewModel.CurrentMessage;
            // The message is read now and passed in, so each change is processed with the value
            // current at that moment.
            TaskRunner.Current.RunOnUiThread(async () => await HandleMessage(message));
        }

        private async Task HandleMessage(UserMessageDetail message)
        {
            // A null message closes the shown one and cancels its dialog if it is an alert or
            // confirm.
            if (message == null)
            {
                RemoveDisplayedMessage(true);
                return;
            }

            // Replacing a message removes the old one without cancelling its dialog token.
            RemoveDisplayedMessage(false);
            _displayedMessage = message;
            if (message.IsProgress)
            {
                ShowProgress(message);
            }
            else
            {
                ShowMessage(message);
            }

            message.PropertyChanged += DisplayedMessageOnPropertyChanged;

            // Progress messages and toasts have no confirmation, so they complete only from
            // outside.
            if (_messageConfirmation != null)
            {
                var result = await _messageConfirmation.WaitAnswer();
                message.Complete(result);
            }
        }

        protected virtual void ShowProgress(UserMessageDetail message)
        {
        }

        /// <summary>
        /// Wired as the progress dialog's cancel action; completes the message with Cancel and then
        /// closes it with cancellation.
        /// </summary>
        protected void CancelProgress()
        {
            if (!_displayedMessage.IsProgress || !_displayedMessage.CanCancel)
            {
                return;
            }
            _displayedMessage.Complete(MessageType.Cancel);
            RemoveDisplayedMessage(true);
        }

        protected virtual void ShowMessage(UserMessageDetail message)
        {
            // User choices take priority over PossibleAnswers. A null answer or the cancel text
            // maps to Cancel; any other answer is stored as the message's Choice and maps to Ok.
            if (message.UserChoices != null && message.UserChoices.Length > 0)
            {
                var cancelText = GetText(MessageType.Cancel);
                var actionSheet = DisplayActionSheet(message.Title, cancelText, message.UserChoices);
                _messageConfirmation = new UserMessageConfirmation(actionSheet, answer =>
                {
                    if (answer == null || answer == cancelText)
                    {
                        return MessageType.Cancel;
                    }

                    message.Choice = answer;
                    return MessageType.Ok;
                });
            }
            else
            {
                // Aux1 is masked out first, so for example OkCancel with Aux1 set still shows a
                // confirm. Combinations not listed throw.
                var messageType = message.PossibleAnswers & ~MessageType.Aux1;
                switch (messageType)
                {
                    case MessageType.Ok:
                    case MessageType.Cancel:
                    case MessageType.Yes:
                    case MessageType.No:
                        Alert(message.UserMessageType, message.Title, message.Message, messageType);
                        break;

                    case MessageType.OkCancel:
                        Confirm(MessageType.Ok, MessageType.Cancel, message.Title, message.Message);
                        break;

                    case MessageType.YesNo:
                        Confirm(MessageType.Yes, MessageType.No, message.Title, message.Message);
                        break;

                    case MessageType.YesNoCancel:
                        var yesText = GetText(MessageType.Yes);
                        var noText = GetText(MessageType.No);
                        var choice = DisplayActionSheet(message.Message, GetText(MessageType.Cancel), new[] { yesText, noText });
                        // Yes text maps to Yes, No text to No, and anything else, including cancel
                        // or dismissal, to Cancel.
                        _messageConfirmation = new UserMessageConfirmation(choice, answer => answer == yesText ? MessageType.Yes : answer == noText ? MessageType.No : MessageType.Cancel);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected virtual Task<string> DisplayActionSheet(string title, string cancelText, string[] choices)
        {
            return Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(title, cancelText, null, choices);
        }

        /// <summary>
        /// Unsubscribes before removal so the removal does not re-enter the completed-message
        /// handler.
        /// </summary>
        private void RemoveDisplayedMessage(bool cancel)
        {
            if (_displayedMessage != null)
            {
                _displayedMessage.PropertyChanged -= DisplayedMessageOnPropertyChanged;
                RemoveDisplayedMessageInternal(_displayedMessage.IsProgress, cancel);

                _displayedMessage = null;
                _messageConfirmation = null;
            }
        }

        protected virtual void RemoveDisplayedMessageInternal(bool isProgress, bool cancel)
        {
        }

        protected virtual void TryChangeProgress()
        {
        }

        protected virtual void Toast(string message)
        {
        }

        /// <summary>
        /// Toasts need no answer and leave no confirmation behind; other alerts always answer with
        /// the given button.
        /// </summary>
        protected virtual void Alert(UserMessageType messageType, string title, string message, MessageType button)
        {
            if (messageType == UserMessageType.Toast)
            {
                Toast(message);
                return;
            }
            var result = AlertInternal(messageType, message, title, GetText(button));
            _messageConfirmation = new UserMessageConfirmation(result, button);
        }

        protected virtual Task AlertInternal(UserMessageType messageType, string message, string title, string buttonText)
        {
            return Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, buttonText);
        }

        private void Confirm(MessageType okButton, MessageType cancelButton, string title, string message)
        {
            Confirm(okButton, cancelButton, GetText(cancelButton), title, message);
        }

        private void Confirm(MessageType okButton, MessageType cancelButton, string cancelText, string title, string message)
        {
            var userMessageAnswer = ConfirmInternal(title, message, GetText(okButton), cancelText);
            // The dialog's true result becomes the ok button's type and false the cancel button's
            // type.
            _messageConfirmation = new UserMessageConfirmation(userMessageAnswer, result => result ? okButton : cancelButton);
        }

        protected virtual Task<bool> ConfirmInternal(string title, string message, string oktext, string canceltext)
        {
            return Xamarin.Forms.Application.Current.MainPage.DisplayAlert(title, message, oktext, canceltext);
        }

        /// <summary>
        /// Only the four single answers have text; any other value throws.
        /// </summary>
        protected string GetText(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Ok:
                    return Resources.OK;

                case MessageType.Cancel:
                    return Resources.Cancel;

                case MessageType.Yes:
                    return Resources.Yes;

                case MessageType.No:
                    return Resources.No;

                default:
                    throw new ArgumentOutOfRangeException("messageType", messageType, null);
            }
        }

        public void Initialize(string appTitle)
        {
            UserMessageViewModel.DefaultTitle = appTitle;
        }

        /// <summary>
        /// Completion closes the message on the UI thread; a progress change is pushed to the
        /// dialog through TryChangeProgress, also on the UI thread.
        /// </summary>
        protected virtual void DisplayedMessageOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == UserMessageDetail.PropertyCompleted)
            {
                if (_displayedMessage.Completed)
                {
                    TaskRunner.Current.RunOnUiThread(() => RemoveDisplayedMessage(false));
                }
            }
            else if (e.PropertyName == UserMessageDetail.PropertyProgress)
            {
                TaskRunner.Current.RunOnUiThread(TryChangeProgress);
            }
        }

        /// <summary>
        /// True for OverwriteForSession alone or combined with Error only; other flag mixes return
        /// false.
        /// </summary>
        public bool IsOverwriteMsg()
        {
            if (_displayedMessage == null)
            {
                return false;
            }

            if (_displayedMessage.UserMessageType == UserMessageType.OverwriteForSession ||
                _displayedMessage.UserMessageType == (UserMessageType.OverwriteForSession | UserMessageType.Error))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Wraps one of four kinds of pending answer; exactly one constructor is used, so one field
        /// set is filled. The bool and string forms leave _defaultAnswer at the enum's default
        /// value.
        /// </summary>
        protected class UserMessageConfirmation
        {
            private readonly IDisposable _disposable;
            private readonly Task _voidTask;
            private readonly MessageType _defaultAnswer;
            private readonly Task<bool> _boolTask;
            private readonly Func<bool, MessageType> _getBoolAnswer;
            private readonly Task<string> _stringTask;
            private readonly Func<string, MessageType> _getStringAnswer;

            public UserMessageConfirmation(IDisposable disposable, MessageType answer)
            {
                _disposable = disposable;
                _defaultAnswer = answer;
            }

            public UserMessageConfirmation(Task voidTask, MessageType answer)
            {
                _voidTask = voidTask;
                _defaultAnswer = answer;
            }

            public UserMessageConfirmation(Task<bool> boolTask, Func<bool, MessageType> getBoolAnswer)
            {
                _boolTask = boolTask;
                _getBoolAnswer = getBoolAnswer;
            }

            public UserMessageConfirmation(Task<string> stringTask, Func<string, MessageType> getStringAnswer)
            {
                _stringTask = stringTask;
                _getStringAnswer = getStringAnswer;
            }

            /// <summary>
            /// Checked in constructor order; a disposable answers at once with the default. A
            /// cancelled dialog or any other exception also yields the default answer, the latter
            /// after logging.
            /// </summary>
            public async Task<MessageType> WaitAnswer()
            {
                try
                {
                    if (_disposable != null)
                    {
                        _disposable.Dispose();
                        return _defaultAnswer;
                    }

                    if (_voidTask != null)
                    {
                        await _voidTask;
                        return _defaultAnswer;
                    }

                    if (_boolTask != null)
                    {
                        var result = await _boolTask;
                        return _getBoolAnswer(result);
                    }

                    if (_stringTask != null)
                    {
                        var result = await _stringTask;
                        return _getStringAnswer(result);
                    }

                    return MessageType.Unknown;
                }
                catch (TaskCanceledException)
                {
                    return _defaultAnswer;
                }
                catch (Exception e)
                {
                    Log.LogException(this, e);
                    return _defaultAnswer;
                }
            }
        }
    }
}
