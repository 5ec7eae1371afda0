/*
 * Android implementation of file sharing. Each file path is wrapped in a FileProvider content Uri,
 * a single or multiple send intent is built, and the app shows its own dialog of the apps that can
 * handle that intent instead of the system chooser. The dialog lists matching activities except
 * this app's own, with duplicate labels replaced by activity labels. When the chosen app also
 * handles mailto intents, a subject and an HTML body are added before it is started. The
 * constructor fills the list of settings offered when there is no internet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using FipMobile.Sharing;
using Xamarin.Forms;
using Device = Ralsanex.Mvvm.RunningDevice;
using Android.Telephony;
using AndroidX.Core.Content;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Android.App;
using Android.Net;
using Android.Webkit;
using Resources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace FipMobile.Droid.Sharing
{
    public class ShareComponentAndroid : ShareComponent
    {
        public ShareComponentAndroid(UserPreferencesModel userPreferencesModel, IUserMessageHandler userMessageViewModel)
            : base(userPreferencesModel, userMessageViewModel)
        {
            // Wi-Fi settings are always offered; mobile data settings are offered only when the
            // SIM reports Ready, and not at all when the telephony service is unavailable.
            PossibleNoInternetBehaviors.Add(Resources.General_GoToWiFiSettings);

            var telephonyManager = Device.Current.GetAppContext<Context>().GetSystemService(Context.TelephonyService) as TelephonyManager;

            if (telephonyManager == null)
            {
                return;
            }

            var simState = telephonyManager.SimState;

            if (simState == SimState.Ready)
            {
                PossibleNoInternetBehaviors.Add(Resources.General_GoToMobileDataSettings);
            }
        }
        #region Overrides of ShareComponent
        /// <summary>
        /// Returns false for a null or empty list. Otherwise it returns true as soon as the dialog
        /// is queued on the main thread, before the user picks an app.
        /// </summary>
        public override bool Share(List<ShareFileModel> shareFileModels, Action completionHandler)
        {
            if (shareFileModels == null || shareFileModels.Count <= 0)
            {
                return false;
            }

            // Null entries are removed in place from the list the caller passed.
            shareFileModels.RemoveAll(shareFileModel => shareFileModel == null);

            //get current activity
            var context = FipApplicationAndroid.Current.Container.Get<MainActivity>();

            //create intended file uris
            var files = new List<IParcelable>();
            foreach (var shareFileModel in shareFileModels)
            {
                // The authority "<package name>.provider" has to match the FileProvider the app
                // declares, and each path has to lie in a directory that provider exposes.
                files.Add(FileProvider.GetUriForFile(context, context.PackageName + ".provider", new Java.IO.File(shareFileModel.FilePath)));
            }

            //initiate intent with correct action
            Intent sendIntent;
            // One file uses ACTION_SEND with a single stream extra; two or more use
            // ACTION_SEND_MULTIPLE with a parcelable list.
            if (shareFileModels.Count == 1)
            {
                sendIntent = new Intent(Intent.ActionSend);
                sendIntent.PutExtra(Intent.ExtraStream, files[0]);
            }
            else
            {
                sendIntent = new Intent(Intent.ActionSendMultiple);
                sendIntent.PutParcelableArrayListExtra(Intent.ExtraStream, files);
            }

            //sets intent type
            var mimeType = GetMimeType(System.IO.Path.GetExtension(shareFileModels[0].FilePath));
            sendIntent.SetType(mimeType);

            //Dorlerex link email addin flag: adds this flag to allow email addin to detect intention to send reports
            var extras = new List<string> { "NO_METADATA" };
            sendIntent.PutStringArrayListExtra("DORLEREX_LINK_EXTRAS", extras);

            // create lists
            var emailApplications = GetAvailableEmailApplications(context.PackageManager);
            // Both lists are built before the dialog is shown, so the click handler only has to
            // compare component names.
            var sharingApplications = GetAvailableSharingApplications(sendIntent, context.PackageManager);

            // create dialog
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var builder = new AlertDialog.Builder(context);
                builder.SetAdapter(new ShareComponentListAdapter(sharingApplications), (sender, eventArgs) =>
                {
                    // Which is the tapped row index, in the same order as the sharingApplications
                    // list the adapter displays.
                    var sharingApp = sharingApplications[eventArgs.Which];
                    sendIntent.SetComponent(sharingApp.ComponentName);

                    //if it's email add fields
                    foreach (var emailApp in emailApplications)
                    {
                        // Subject and body are added only when the chosen component is also among
                        // the activities that resolve a mailto intent.
                        if (sharingApp.ComponentName.Equals(emailApp.ComponentName))
                        {
                            sendIntent.PutExtra(Intent.ExtraSubject, CreateEmailSubject(shareFileModels));
                            // From API 24, FromHtml takes a mode flag; older versions use the
                            // single-argument overload.
                            if ((int)Build.VERSION.SdkInt >= 24)
                            {
                                sendIntent.PutExtra(Intent.ExtraText, Android.Text.Html.FromHtml(CreateFinalHtml(shareFileModels), Android.Text.FromHtmlOptions.ModeLegacy));
                            }
                            else
                            {
                                sendIntent.PutExtra(Intent.ExtraText, Android.Text.Html.FromHtml(CreateFinalHtml(shareFileModels)));
                            }
                        }
                    }
                    // Because the intent now names an explicit component, it starts that app
                    // directly rather than a chooser.
                    context.StartActivity(sendIntent);
                });
                builder.SetTitle(Resources.General_ShareVia);
                var dialog = builder.Create();
                // Cancel only closes the dialog, as do the back button and a touch outside it.
                dialog.SetButton(Resources.General_Cancel, (sender, eventArgs) => { });
                dialog.SetCancelable(true);
                dialog.SetCanceledOnTouchOutside(true);
                dialog.Show();
            });

            return true;

        }

        public override bool Share(ShareFileModel shareFileModel, Action completionHandler)
        {
            if (shareFileModel == null)
            {
                return false;
            }

            return Share(new List<ShareFileModel>() { shareFileModel }, completionHandler);
        }
        #endregion

        // Helper functions
        //Return the mimetype as string
        private static string GetMimeType(string url)
        {
            // MimeTypeMap extracts the extension from the given path and looks up its type; a
            // missing extension or unknown type gives the generic binary type.
            string type = null;
            var extension = MimeTypeMap.GetFileExtensionFromUrl(url);
            if (extension != null)
            {
                type = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            }
            if (type == null)
            {
                type = "application/octet-stream";
            }

            return type;
        }

        /// <summary>
        /// Builds the set of email apps by resolving a SENDTO mailto intent; the Uri only serves to
        /// match activities and nothing is sent to it.
        /// </summary>
        private static IEnumerable<ShareApplicationModel> GetAvailableEmailApplications(PackageManager packageManager)
        {
            ////create email intent
            var emailIntent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:support@company.example"));
            var emailActivityList = packageManager.QueryIntentActivities(emailIntent, PackageInfoFlags.Activities);
            var emailApplications = new List<ShareApplicationModel>();

            foreach (var resolveInfo in emailActivityList)
            {
                var activityInfo = resolveInfo.ActivityInfo;

                emailApplications.Add(new ShareApplicationModel
                {
                    ComponentName = new ComponentName(activityInfo.ApplicationInfo.PackageName, activityInfo.Name),
                    Icon = packageManager.GetApplicationIcon(activityInfo.ApplicationInfo),
                    Label = packageManager.GetApplicationLabel(activityInfo.ApplicationInfo)
                });
            }
            return emailApplications;
        }

        /// <summary>
        /// Returns the activities that resolve the given intent as models with component name, icon
        /// and label; the dialog and its adapter index this list directly by position.
        /// </summary>
        private static List<ShareApplicationModel> GetAvailableSharingApplications(Intent intent, PackageManager packageManager)
        {
            //Find the apps that supports intent
            var sharingActivityList = packageManager.QueryIntentActivities(intent, PackageInfoFlags.Activities);
            var availableSharingApplications = new List<ShareApplicationModel>();

            foreach (var resolveInfo in sharingActivityList)
            {
                var activityInfo = resolveInfo.ActivityInfo;

                // Do not show own app
                if (activityInfo.ApplicationInfo.PackageName.Equals(Device.Current.GetAppContext<Context>().PackageName))
                {
                    continue;
                }

                var appModel = new ShareApplicationModel
                {
                    ComponentName = new ComponentName(activityInfo.ApplicationInfo.PackageName, activityInfo.Name),
                    Icon = packageManager.GetApplicationIcon(activityInfo.ApplicationInfo),
                    Label = packageManager.GetApplicationLabel(activityInfo.ApplicationInfo)
                };

                //Check if the result is a duplicate, do not show same app name more than once
                // eg. two different "Gmail" apps
                var index = availableSharingApplications.FindIndex(app => app.Label.Equals(appModel.Label));

                // The first entry with a label keeps the application's icon and label. Later
                // entries with the same label get the activity's own icon and label, so two
                // activities of one app can be told apart.
                if (index < 0)
                {
                    availableSharingApplications.Add(appModel);
                    continue;
                }

                // If it is a duplicate, use the activity's own icon and label
                appModel.Icon = activityInfo.LoadIcon(packageManager);
                appModel.Label = activityInfo.LoadLabel(packageManager);
                availableSharingApplications.Add(appModel);
            }

            return availableSharingApplications;
        }
    }
}
