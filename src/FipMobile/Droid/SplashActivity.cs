/*
 * Shows the splash layout full screen for 1.5 seconds, then starts MainActivity and finishes
 * itself; an intent with a true EXIT extra finishes it at once.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using App = Xamarin.Forms.Application;

namespace FipMobile.Droid
{
	public class SplashActivity : global::Android.App.Activity {
		private const int SplashTime_MilliSeconds = 1500;
		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			if (Intent.GetBooleanExtra("EXIT", false)) {
				Finish();
				return;
			}
			SetContentView(Resource.Layout.SplashScreen);
			Window.AddFlags(WindowManagerFlags.Fullscreen);

			// The delay completes off the UI thread, so the activity switch is posted back with
			// RunOnUiThread.
			System.Threading.Tasks.Task.Delay (SplashTime_MilliSeconds).ContinueWith(p =>RunOnUiThread(StartMainActivity));

		}

		void StartMainActivity() {
			StartActivity(typeof(MainActivity));
			Finish();
		}
	}
}
