/*
 * Shows platform alert dialogs with localized button text. Instance methods forward to the static
 * ones, passing the page given to the constructor. Most static methods queue the dialog on the
 * main thread with Device.BeginInvokeOnMainThread and return at once, so they can be called from
 * any thread and report the outcome only through callbacks.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Resources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace FipMobile.Ui
{
    public class PopupAlert
    {
        private readonly Page _page;

        public PopupAlert(Page page)
        {
            _page = page;
        }

        public void ShowCancelPopup(string title, string message)
        {
            ShowCancelPopup(_page, title, message);
        }

        public void ShowOkPopup(string title, string message, Action onComplete = null)
        {
            ShowOkPopup(_page, title, message, onComplete);
        }

        public void ShowYesNoPopup(string title, string message, Action<bool> onResult)
        {
            ShowYesNoPopup(_page, title, message, onResult);
        }

        public static void ShowCancelPopup(Page page, string title, string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
                                                 {
                                                     await
                                                         page.DisplayAlert(title, message,
                                                                           Resources.General_Cancel);
                                                 });
        }

        public static void ShowOkPopup(Page page, string title, string message, Action onComplete = null)
        {
            Device.BeginInvokeOnMainThread(async () =>
                                                 {
                                                     await
                                                         page.DisplayAlert(title, message,
                                                                           Resources.General_OK);

                                                     // onComplete is optional and runs only after the
                                                     // user dismisses the alert.
                                                     onComplete?.Invoke();
                                                 });
        }

        /// <summary>
        /// Returns the DisplayAlert task directly, without main-thread dispatch, so the caller can
        /// await the answer: true for OK, false for Cancel.
        /// </summary>
        public static Task<bool> ShowOkCancelPopup(Page page, string title, string message)
        {
            return page.DisplayAlert(title, message, Resources.General_OK, Resources.General_Cancel);
        }

        public static void ShowOkCancelPopup(Page page, string title, string message, Action<bool> onResult)
        {
            ShowYesNoPopup(page, title, message, Resources.General_OK, Resources.General_Cancel, onResult);
        }

        public static void ShowYesNoPopup(Page page, string title, string message, Action<bool> onResult)
        {
            ShowYesNoPopup(page, title, message, Resources.General_Yes, Resources.General_No, onResult);
        }

        /// <summary>
        /// Shared by every two-button callback variant; yes and no are the button captions.
        /// </summary>
        public static void ShowYesNoPopup(Page page, string title, string message, string yes, string no,
                                          Action<bool> onResult)
        {
            Device.BeginInvokeOnMainThread(async () =>
                                                 {
                                                     bool answer = await page.DisplayAlert(title, message, yes, no);
                                                     // answer is true when the yes button is chosen;
                                                     // onResult is invoked without a null check, so it
                                                     // must be supplied.
                                                     onResult(answer);
                                                 });
        }
    }
}
