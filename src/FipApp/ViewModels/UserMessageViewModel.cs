/*
 * Shows user messages one at a time through CurrentMessage and completes them on an answer or a
 * dismissal. SetMessage hands each message to ProcessMessage, which polls every 500 ms until the
 * view model is unpaused and no message is current, then displays the message. A non-progress
 * message then blocks its worker until the message reports completion, after which CurrentMessage
 * is cleared. CompleteMessage and Dismiss poll until their message is current, then clear it. A
 * non-progress message with a callback goes through a background worker that waits for the answer
 * before returning.
 */
using System;
using System.Threading;

using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels.UserMessages;

namespace FipApp.ViewModels
{
    internal class UserMessageViewModel : UserMessageViewModelBase
    {
        public static string DefaultTitle { get; set; }

        /// <summary>
        /// Pairs a message with its answer callback and a signal that is set once the message
        /// reports Completed as true. WaitAnswer blocks on that signal.
        /// </summary>
        private class UserMessageItem
        {
            private readonly Action<MessageType> _onAnswer;
            private readonly AutoResetEvent _autoResetEvent;
            public UserMessageItem(UserMessageDetail detail, Action<MessageType> onAnswer)
            {
                Detail = detail;
                _onAnswer = onAnswer;
                _autoResetEvent = new AutoResetEvent(false);
                // The handler is attached on creation and removed only in WaitAnswer, after the
                // signal has fired.
                Detail.PropertyChanged += DetailOnPropertyChanged;
            }

            private void DetailOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == UserMessageDetail.PropertyCompleted)
                {
                    CompleteMessage();
                }
            }

            private void CompleteMessage()
            {
                // A Completed change with a false value is ignored. Only a true value runs the
                // callback and sets the signal.
                if (!Detail.Completed)
                {
                    return;
                }
                _onAnswer?.Invoke(Detail.Answer);
                _autoResetEvent.Set();
            }

            public UserMessageDetail Detail { get; private set; }

            public override string ToString()
            {
                return $"{Detail.UserMessageType}, {Detail.Message}";
            }

            public void WaitAnswer()
            {
                _autoResetEvent.WaitOne();
                // The event is closed after one wait, so each item supports a single WaitAnswer
                // call.
                _autoResetEvent.Close();
                Detail.PropertyChanged -= DetailOnPropertyChanged;
            }
        }
        
       /// <summary>
       /// Set by Pause and cleared by Unpause. ProcessMessage holds new messages back while it is
       /// true.
       /// </summary>
       private bool _paused;
       /// <summary>
       /// Serializes the compare-and-clear of CurrentMessage performed by the completion tasks.
       /// </summary>
       private readonly object _removerLock;

        public UserMessageViewModel()
        {
            _removerLock = new object();
        }

        public override void SetMessage(UserMessageDetail message, Action<MessageType> onAnswer)
        {
            // Progress messages are set synchronously to ensure every progress update is displayed.
            if (!message.IsProgress && onAnswer != null)
            {
                Ralsanex.Mvvm.TaskRunner.Current.RunNotOnUiThread(() =>
                {
                    // Wait for the message to be completed, which blocks further messages, but not UI 
                    // thread.
                    using (var answerSetEvent = new AutoResetEvent(false))
                    {
                        // Wraps the caller's callback so that the waiting worker wakes once the
                        // answer has been delivered.
                        var onAnswerComplete = new Action<MessageType>(d =>
                        {
                            onAnswer(d);
                            answerSetEvent.Set();
                        });
                        var msg = new UserMessageItem(message, onAnswerComplete);

                        // Renders the message (works on UI thread and not UI thread).
                        Ralsanex.Mvvm.TaskRunner.Current.Run(() => ProcessMessage(msg));

                        // Wait answer: make sure that the following progress message won't be 
                        // displayed before the user response.
                        answerSetEvent.WaitOne();
                    }
                });
            }
            else
            {
                // Progress messages and messages without a callback are queued without the waiting
                // wrapper.
                var msg = new UserMessageItem(message, onAnswer);
                Ralsanex.Mvvm.TaskRunner.Current.Run(() => ProcessMessage(msg));
            }
        }

        public override void CompleteMessage(UserMessageDetail message)
        {
            // Completing without an explicit answer passes MessageType.Empty.
            CompleteMessage(message, MessageType.Empty);
        }

        private void ProcessMessage(UserMessageItem message)
        {
            var messageHandled = false;
            // The loop polls every 500 ms while paused or while another message is current. It
            // ends after the first attempt to show the message, because the finally block sets
            // messageHandled even if that attempt throws.
            do
            {
                if (_paused)
                {
                    Ralsanex.Mvvm.TaskRunner.Current.Sleep(500);
                    continue;
                }
                if (CurrentMessage != null)
                {
                    Ralsanex.Mvvm.TaskRunner.Current.Sleep(500);
                    continue;
                }
                try
                {
                    SetMessageOverrideInternal(message);
                }
                catch (Exception ex)
                {
                    // A failure is logged and the message still counts as handled, so it is not
                    // retried.
                    Ralsanex.Mvvm.Log.LogException(this,ex);    
                }
                finally
                {
                    messageHandled = true;
                }
            } while (!messageHandled);
        }

        private void SetMessageOverrideInternal(UserMessageItem message)
        {
            UserMessageDetail detail = message.Detail;
            // A progress message becomes current and returns at once, with no title and no wait.
            // It stays current, holding back later messages, until CompleteMessage or Dismiss
            // clears it.
            if (detail.IsProgress)
            {
                Ralsanex.Mvvm.Log.LogInfo(this, "Progress message: " + message.Detail.UserMessageType);
                CurrentMessage = detail;
                return;
            }
            // The title falls back to Subtitle, then DefaultTitle, and the result is written back
            // into the message.
            detail.Title = GetTitle(detail);
            Ralsanex.Mvvm.Log.LogInfo(this, "User message: " + message.Detail.UserMessageType);
            CurrentMessage = detail;
            // WaitAnswer only if the message has an answer.
            message.WaitAnswer();
            // CompleteMessage may already have cleared CurrentMessage; in that case this
            // assignment repeats the clear.
            CurrentMessage = null;
        }

        public override void CompleteMessage(UserMessageDetail message, MessageType answer)
        {
            CompleteMessage(message, answer, false);
        }

        public override void Dismiss(UserMessageDetail message)
        {
            // Dismissal clears the message without calling Complete on it.
            CompleteMessage(message, MessageType.Empty, true);
        }

        private void CompleteMessage(UserMessageDetail message, MessageType answer, bool dismiss)
        {
            // Null messages and messages that are already completed are ignored.
            if (message == null || message.Completed)
            {
                return;
            }
            // A task polls every 500 ms until this message is current, since a completion can
            // arrive before ProcessMessage has shown the message.
            Ralsanex.Mvvm.TaskRunner.Current.Run(() =>
            {
                var processingQueue = false;
                do
                {
                    lock (_removerLock)
                    {
                        if (CurrentMessage == message)
                        {
                            Ralsanex.Mvvm.Log.LogInfo(this, "Complete message: " + message.UserMessageType);
                            if (!dismiss)
                            {
                                CurrentMessage.Complete(answer);
                            }
                            CurrentMessage = null;
                            processingQueue = true;
                        }
                    }

                    if (!processingQueue)
                    {
                        Ralsanex.Mvvm.Log.LogInfo(this, "Waiting to complete message: " + message.UserMessageType);
                        Ralsanex.Mvvm.TaskRunner.Current.Sleep(500);
                    }
                } while (!processingQueue);
            });
        }
        
        /// <summary>
        /// Example: an empty Title with Subtitle "Step 2" returns "Step 2". When both are empty it
        /// returns DefaultTitle, which is null until it is assigned.
        /// </summary>
        private string GetTitle(UserMessageDetail detail)
        {
            if (string.IsNullOrEmpty(detail.Title))
            {
                if (!string.IsNullOrEmpty(detail.Subtitle))
                {
                    return detail.Subtitle;
                }
                return DefaultTitle;
            }
            return detail.Title;
        }

        public override void Pause()
        {
            // Repeated Pause calls do nothing.
            if (_paused)
            {
                return;
            }
            _paused = true;

            // End message if there's ongoing message.
            if (CurrentMessage != null && !CurrentMessage.IsProgress)
            {
                // Only a current non-progress message is completed, with an empty answer. A
                // current progress message stays in place.
                CompleteMessage(CurrentMessage);
            }
        }

        public override void Unpause()
        {
            // Unpause only clears the flag. Waiting ProcessMessage loops notice the change on
            // their next poll, within 500 ms.
            try
            {
                if (!_paused)
                {
                    return;
                }
                _paused = false;
            }
            catch (Exception ex)
            {
                Ralsanex.Mvvm.Log.LogException(this,ex);
            }
        }
    }
}
