// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, Forms.Context, FormsAppCompatActivity), written from the program's callers.
// Host hooks: start the Forms activity like any activity (Context.StartActivity); its LoadApplication sets Application.Current,
// shows the application's pages through the Platform (renderers of the shown elements) and sends the application's start,
// sleep and resume from the activity's OnStart, OnPause and OnResume. OnBackPressed ends an open action bar, else goes to the shown page first.
using Android.Content;
using Android.OS;
using FormsApplication = Xamarin.Forms.Application;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was started with.</summary>
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>Keeps the activity as the context of the renderers and reads the renderers registered by [assembly: ExportRenderer].</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Platform.Android.Registrar.RegisterAll();
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity that shows a Forms application.</summary>
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        private FormsApplication _application;
        private bool _started;
        private bool _sleeping;

        /// <summary>Makes the application the current one and shows its pages in this activity.</summary>
        protected void LoadApplication(FormsApplication application)
        {
            if (!Forms.IsInitialized)
            {
                Forms.Init(this, null);
            }

            _application = application;
            FormsApplication.Current = application;
            Platform.Attach(this, application);
            if (IsResumed && !_started)
            {
                _started = true;
                application.SendStart();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application != null && !_started)
            {
                _started = true;
                _application.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (_application != null && _started)
            {
                _sleeping = true;
                _application.SendSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (_application != null && _sleeping)
            {
                _sleeping = false;
                _application.SendResume();
            }
        }

        /// <summary>The back key: it ends an open action bar, else the shown page handles it, else the top modal page is closed, else the activity goes.</summary>
        public override void OnBackPressed()
        {
            if (CurrentActionMode != null)
            {
                CurrentActionMode.Finish();
                return;
            }

            Page root = _application?.VisibleRoot;
            if (root != null && root.SendBackButtonPressed())
            {
                return;
            }

            if (root != null && _application.ModalPages.Contains(root))
            {
                root.Navigation.PopModalAsync();
                return;
            }

            base.OnBackPressed();
        }

        protected override void OnDestroy()
        {
            Platform.Detach(this);
            base.OnDestroy();
        }
    }
}
