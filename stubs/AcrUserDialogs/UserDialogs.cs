// Stand-in for Acr.UserDialogs, written from the program's callers. Alerts, confirms and prompts wait in Xamarin.Forms' Page.PendingAlerts
// for the host to answer; progress dialogs and toasts are listed in UserDialogs.OpenDialogs and UserDialogs.Toasts for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        EmailAddress,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string Placeholder { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public bool IsCancellable { get; set; } = true;
        public InputType InputType { get; set; }
        public int? MaxLength { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
        public string Value
        {
            get { return Text; }
        }
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public System.Drawing.Color? BackgroundColor { get; set; }
        public DateTime ShownAt { get; internal set; }

        public ToastConfig SetDuration(int millis)
        {
            Duration = TimeSpan.FromMilliseconds(millis);
            return this;
        }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }

        public ToastConfig SetBackgroundColor(System.Drawing.Color color)
        {
            BackgroundColor = color;
            return this;
        }
    }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }
        int PercentComplete { get; set; }
        bool IsShowing { get; }

        void Show();

        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true);

        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);

        IDisposable Toast(ToastConfig config);

        IDisposable Toast(string title, TimeSpan? dismissTimer = null);

        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    /// <summary>A progress or loading dialog; the host cancels it with Cancel() (its cancel button).</summary>
    public sealed class ProgressDialog : IProgressDialog
    {
        private readonly Action _onCancel;

        internal ProgressDialog(string title, bool isDeterministic, Action onCancel, string cancelText)
        {
            Title = title;
            IsDeterministic = isDeterministic;
            _onCancel = onCancel;
            CancelText = cancelText;
        }

        public string Title { get; set; }
        public int PercentComplete { get; set; }
        public bool IsDeterministic { get; }
        public string CancelText { get; }
        public bool IsShowing { get; private set; }

        public bool CanCancel
        {
            get { return _onCancel != null; }
        }

        public void Show()
        {
            IsShowing = true;
            lock (UserDialogs.OpenDialogsList)
            {
                if (!UserDialogs.OpenDialogsList.Contains(this))
                {
                    UserDialogs.OpenDialogsList.Add(this);
                }
            }
        }

        public void Hide()
        {
            IsShowing = false;
            lock (UserDialogs.OpenDialogsList)
            {
                UserDialogs.OpenDialogsList.Remove(this);
            }
        }

        public void Cancel()
        {
            Hide();
            _onCancel?.Invoke();
        }

        public void Dispose()
        {
            Hide();
        }
    }

    public class UserDialogs : IUserDialogs
    {
        internal static readonly List<ProgressDialog> OpenDialogsList = new List<ProgressDialog>();
        private static readonly List<ToastConfig> ToastList = new List<ToastConfig>();

        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>The progress and loading dialogs shown now.</summary>
        public static IReadOnlyList<ProgressDialog> OpenDialogs
        {
            get
            {
                lock (OpenDialogsList)
                {
                    return OpenDialogsList.ToList();
                }
            }
        }

        /// <summary>The toasts still on screen (shown less than their duration ago).</summary>
        public static IReadOnlyList<ToastConfig> Toasts
        {
            get
            {
                lock (ToastList)
                {
                    ToastList.RemoveAll(t => DateTime.UtcNow - t.ShownAt > t.Duration);
                    return ToastList.ToList();
                }
            }
        }

        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            return Open(new ProgressDialog(title, true, onCancel, cancelText), show);
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            return Open(new ProgressDialog(title, false, onCancel, cancelText), show);
        }

        public IDisposable Toast(ToastConfig config)
        {
            config.ShownAt = DateTime.UtcNow;
            lock (ToastList)
            {
                ToastList.Add(config);
            }
            return new Disposer(() =>
            {
                lock (ToastList)
                {
                    ToastList.Remove(config);
                }
            });
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            return Toast(new ToastConfig(title).SetDuration(dismissTimer ?? TimeSpan.FromSeconds(2.5)));
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return Show(new PendingAlert(PendingAlertKind.Alert, title, message, null, okText ?? "Ok", null, null), cancelToken);
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            okText = okText ?? "Ok";
            string choice = await Show(new PendingAlert(PendingAlertKind.Alert, title, message, okText, cancelText ?? "Cancel", null, null), cancelToken);
            return choice != null && choice == okText;
        }

        public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            // Placeholder, InputType and MaxLength in config are never read here, so the host's
            // answer is not limited in length or kind, unlike Acr.UserDialogs, which applies them
            // to the input field.
            var alert = new PendingAlert(PendingAlertKind.Prompt, config.Title, config.Message, config.OkText, config.IsCancellable ? config.CancelText : null, null, null)
            {
                InitialText = config.Text
            };
            string choice = await Show(alert, cancelToken);
            bool ok = choice != null && choice == config.OkText;
            return new PromptResult(ok, ok ? alert.Text ?? config.Text : null);
        }

        private static IProgressDialog Open(ProgressDialog dialog, bool show)
        {
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }

        /// <summary>Puts the dialog in the pending alerts; a cancelled token dismisses it (answer null).</summary>
        private static Task<string> Show(PendingAlert alert, CancellationToken? cancelToken)
        {
            Task<string> answer = PendingAlert.Show(alert);
            cancelToken?.Register(() => alert.Answer(null));
            return answer;
        }

        private sealed class Disposer : IDisposable
        {
            private readonly Action _dispose;

            public Disposer(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose();
            }
        }
    }
}
