using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using FipMobile.Droid.File.Import;
using FipMobile.Files;
using Ralsanex.Mvvm;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid
{
    /// <summary>
    /// The Forms activity: starts the application, registers itself in the container, hands the files that other
    /// apps send to the FileIntentHandler, the back key on the main screen to the CloseApplicationCommand, and passes
    /// activity and permission results on.
    /// </summary>
    [Activity(Label = "FipMobile", LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Keyed by request code. Starting again with the same code replaces the earlier callback,
        /// and each callback runs at most once.
        /// </summary>
        private readonly Dictionary<int, Action<int, Result, Intent>> _resultCallbacks = new Dictionary<int, Action<int, Result, Intent>>();

        private IIoc Container => FipApplicationAndroid.Current.Container;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Forms.Forms.Init(this, bundle);

            // The activity can be created again while the process, and so the application, lives
            // on. Reusing Current keeps the container and its state.
            var fipApplication = FipApplicationAndroid.Current ?? new FipApplicationAndroid();
            // Rebinding makes Container.Get<MainActivity> return this live activity rather than an
            // earlier, destroyed one.
            fipApplication.Container.RebindToInstanceAsSingleton(this);

            // The application closed by back, launched again in the same process, starts again disconnected.
            var states = fipApplication.Container.Get<FipApp.States.ApplicationStatesSubject>();
            if (states.ApplicationState == FipApp.States.ApplicationState.Closed)
            {
                states.SetApplicationState(FipApp.States.ApplicationState.Disconnected);
            }

            LoadApplication(new FipMobileApp(fipApplication));

            // This handles the intent that launched the activity. With SingleTask, later ones
            // arrive through OnNewIntent.
            HandleFileIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            HandleFileIntent(intent);
        }

        /// <summary>
        /// Back on a modal or pushed page goes to Forms; on the main screen the application closes through its
        /// CloseApplicationCommand (which first asks to save an unsaved capture) and the activity goes once it has closed.
        /// </summary>
        public override void OnBackPressed()
        {
            var navigation = Xamarin.Forms.Application.Current?.MainPage?.Navigation;
            // Without navigation, or with pages stacked, back is left to Forms.
            if (navigation == null || navigation.ModalStack.Count > 0 || navigation.NavigationStack.Count > 1)
            {
                base.OnBackPressed();
                return;
            }

            var closeCommand = Container.Get<FipApp.Commands.CloseApplicationCommand>();
            // Finish is posted to the UI thread. It follows whatever answer the command reports.
            closeCommand.OnAnswer = answer => RunOnUiThread(Finish);
            closeCommand.Execute(null);
        }

        /// <summary>
        /// Starts an activity for a result that is handed to the callback.
        /// </summary>
        public void StartActivity(Intent intent, int requestCode, Action<int, Result, Intent> callback)
        {
            // The callback must be stored before the activity starts, so the result always finds
            // it.
            _resultCallbacks[requestCode] = callback;
            StartActivityForResult(intent, requestCode);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (_resultCallbacks.TryGetValue(requestCode, out var callback))
            {
                // Removed before the call, so the callback can register again under the same code.
                _resultCallbacks.Remove(requestCode);
                callback(requestCode, resultCode, data);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            AndroidPermissionsHandler.Current.OnRequestPermissionsResult(grantResults);
        }

        /// <summary>
        /// The answer to the storage permission: the measures on the device can be listed once it is granted.
        /// </summary>
        public void OnPermissionResult(bool granted)
        {
            if (granted)
            {
                Container.Get<CMaxMeasuresRepository>().Refresh();
            }
        }

        private void HandleFileIntent(Intent intent)
        {
            // Only intents carrying a file in Data or ExtraStream are handed on.
            if (intent?.Data != null || (intent?.Extras != null && intent.Extras.ContainsKey(Intent.ExtraStream)))
            {
                Container.Get<FileIntentHandler>().ImportOrOpenFromIntent(intent);
            }
        }
    }
}
