/*
 * Android side of the file import command. Execute opens the system chooser for any openable file
 * of any MIME type, tagged with ImportFileFromChooserId. OnActivityResult then hands the picked
 * Uri to FileIntentHandler for import and raises Executed. MainActivity is taken from the app
 * container and routes the chooser result back to this callback.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;
using FipMobile.File.Import;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.Droid.File.Import
{
    class AndroidFileImportCommand : FileImportCommand
    {
        private const int ImportFileFromChooserId = 1;
        private readonly FileIntentHandler _fileIntentHandler;

        public AndroidFileImportCommand(FileIntentHandler fileIntentHandler)
        {
            _fileIntentHandler = fileIntentHandler;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(null))
            {
                return;
            }

            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.AddCategory(Intent.CategoryOpenable);

            var mainActivity = FipApplicationAndroid.Current.Container.Get<MainActivity>();

            // Without a MainActivity in the container there is nothing to start the chooser from,
            // so the command does nothing.
            if (mainActivity == null)
            {
                return;
            }

            mainActivity.StartActivity(Intent.CreateChooser(intent, FipResources.Get(@"ChooseTestConfigToImport")), ImportFileFromChooserId, OnActivityResult);
        }

        /// <summary>
        /// Results for other request codes and cancelled picks are ignored, so Executed is raised
        /// only after an import attempt.
        /// </summary>
        private void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (!((requestCode == ImportFileFromChooserId) && (resultCode == Result.Ok)))
            {
                return;
            }

            _fileIntentHandler.ImportFileFromAndroidUri(data.Data);

            Executed?.Invoke();
        }
    }
}
