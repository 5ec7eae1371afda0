/*
 * Thin wrapper over the platform IProgressPopup obtained from DependencyService. The constructors
 * copy style, title, cancel button, maximum and message onto it, and the remaining members forward
 * to it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FipMobile.Ui
{
    public class ProgressPopup
    {
        public enum Style
        {
            Spin,
            Bar
        }

        private readonly IProgressPopup _progressPopup;

        /// <summary>
        /// The style-based constructor fixes the maximum at 100.
        /// </summary>
        public ProgressPopup(Style style, string title, bool hasCancelButton = false, string message = "")
            : this(style, title, hasCancelButton, 100, message)
        {
        }

        /// <summary>
        /// The maximum-based constructor always uses the Bar style.
        /// </summary>
        public ProgressPopup(string title, int maxValue, bool hasCancelButton = false, string message = "")
            : this(Style.Bar, title, hasCancelButton, maxValue, message)
        {
        }

        ProgressPopup(Style style, string title, bool hasCancelButton, int maxValue, string message)
        {
            // DependencyService.Get returns a shared global instance by default, so every
            // ProgressPopup writes its settings to the same implementation.
            _progressPopup = DependencyService.Get<IProgressPopup>();

            _progressPopup.Title = title;
            _progressPopup.Style = style;
            _progressPopup.HasCancelButton = hasCancelButton;
            _progressPopup.MaxValue = maxValue;

            // A blank or whitespace message leaves the implementation's existing message
            // untouched.
            if (!string.IsNullOrWhiteSpace(message))
                _progressPopup.Message = message;
        }

        public event EventHandler CancelEvent
        {
            // Subscriptions pass straight through to the implementation's OnCancelEvent.
            add { _progressPopup.OnCancelEvent += value; }
            remove { _progressPopup.OnCancelEvent -= value; }
        }

        public Task ShowAsync()
        {
            return _progressPopup.ShowAsync();
        }

        public Task ShowAsync(Page page)
        {
            return _progressPopup.ShowAsync(page);
        }

        public Task Dismiss()
        {
            return _progressPopup.Dismiss();
        }

        public Task IncrementProgress(int progress)
        {
            return _progressPopup.IncrementProgress(progress);
        }
    }
}
