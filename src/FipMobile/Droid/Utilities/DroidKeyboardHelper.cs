/*
 * Hides the soft keyboard for MainActivity's focused window, then clears focus from the activity's
 * decor view so no field stays focused.
 */
using FipMobile.Utilities;
using Android.Content;
using Android.Views.InputMethods;

namespace FipMobile.Droid.Utilities {
	public class DroidKeyboardHelper : IKeyboardHelper {
		public void HideKeyboard () {
			var activity = FipApplicationAndroid.Current.Container.Get<MainActivity> ();

			InputMethodManager inputMethodManager = activity.GetSystemService (Context.InputMethodService) as InputMethodManager;
			if ((inputMethodManager == null) || (activity == null)) {
				return;
			}
			// With no focused view the token is null.
			var windowToken = activity.CurrentFocus?.WindowToken;
			inputMethodManager.HideSoftInputFromWindow (windowToken, HideSoftInputFlags.None);
			activity.Window.DecorView.ClearFocus();
		}
	}
}
