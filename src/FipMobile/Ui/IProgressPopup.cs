using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FipMobile.Ui
{
    /// <summary>
    /// Platform progress popup that <see cref="ProgressPopup"/> takes from the dependency service.
    /// </summary>
    public interface IProgressPopup
    {
        string Title { get; set; }

        string Message { get; set; }

        /// <summary>
        /// The Style type is nested in ProgressPopup, so this interface depends on that class.
        /// </summary>
        ProgressPopup.Style Style { get; set; }

        bool HasCancelButton { get; set; }

        int MaxValue { get; set; }

        event EventHandler OnCancelEvent;

        Task ShowAsync();

        /// <summary>
        /// Overload that names the page to show the popup over.
        /// </summary>
        Task ShowAsync(Page page);

        Task Dismiss();

        /// <summary>
        /// Progress is measured against MaxValue.
        /// </summary>
        Task IncrementProgress(int progress);
    }
}
