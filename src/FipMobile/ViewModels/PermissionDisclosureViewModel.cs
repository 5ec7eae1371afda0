/*
 * Runs the first-launch permission disclosure. It builds two info pages, data collection and
 * location, each filled from resources and given a command that opens the privacy policy on the
 * main thread. RequestLocationPermission starts the flow. When the permissions observer calls
 * back, location tracking is started or stopped, the persisted first-launch flag is cleared, the
 * page is told to close, and external storage permissions are requested next through MainActivity.
 * The first-launch flag is read lazily from the preferences repository and then cached.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ralsanex.Mvvm;
using FipMobile.Droid;
using FipMobile.Files.UserPrefs;
using FipMobile.Model;
using FipMobile.Services.GeoLocation;
using Ralsanex.Fip.Models.UserPreferences;
using Xamarin.Essentials;
using Xamarin.Forms;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace FipMobile.ViewModels
{
    class PermissionDisclosureViewModel : BaseViewModel
    {
        private readonly IPreferencesRepository preferencesRepository;
        public static readonly string PropertyIsFirstLaunch = "IsFirstLaunch";
        public const string PRIVACY_POLICY_LINK = "https://www.vendor.example/en/user-privacy-notice/";
        public static readonly string PropertyClosePermissionDisclosurePage = "ClosePermissionDisclosurePage";

        private readonly GeoLocationService geoLocationService;
        /// <summary>
        /// Null means the preference has not been read yet; IsFirstLaunch fills it on first access.
        /// </summary>
        private bool? isFirstAppLaunch;

        /// <summary>
        /// The setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool ClosePermissionDisclosurePage
        {
            get { return closeModelPage; }
            set 
            {
                this.closeModelPage = value;
                OnPropertyChanged(PropertyClosePermissionDisclosurePage);
            }
        }

        private bool closeModelPage = false;

        public string AppVersion { get; set; }

        public List<DisclosureInfoModel> DisclosureInfoList{ get; set; }

        public DisclosureInfoModel CurrentItem { get; set; }

        public bool IsFirstLaunch
        {
            get
            {
                // A missing stored value reads as true, so a fresh install counts as a first
                // launch. Later reads use the cached value.
                if (!isFirstAppLaunch.HasValue)
                    isFirstAppLaunch = preferencesRepository.ReadPreference("3.23.0", nameof(IsFirstLaunch), true);
                return isFirstAppLaunch.Value;
            }
            set
            {
                // Persists first, then updates the cache and notifies, so listeners that read the
                // property see the stored value.
                preferencesRepository.WritePreference("3.23.0", nameof(IsFirstLaunch), value);
                isFirstAppLaunch = value;
                OnPropertyChanged(PropertyIsFirstLaunch);
            }
        }

        public PermissionDisclosureViewModel(IPreferencesRepository preferencesRepository, GeoLocationService geoLocationService)
        {
            this.preferencesRepository = preferencesRepository;
            this.geoLocationService = geoLocationService;
        }

        /// <summary>
        /// Only starts the request; the rest happens in OnGeolocationPermissionResult when the
        /// observer calls back.
        /// </summary>
        public async void RequestLocationPermission()
        {
            FipApp.CmaxPermissionsObserver.ValidatePermissionsForGeoLocation(OnGeolocationPermissionResult);            
        }

        public void LoadDisclosureInfo()
        {
            // Each call replaces the list, so calling it twice does not duplicate pages.
            DisclosureInfoList = new List<DisclosureInfoModel>();

            DisclosureInfoModel DataCollectionInfo = new DisclosureInfoModel();
            DataCollectionInfo.ImageUrl = "DataCollection.png";
            DataCollectionInfo.Title = Resources.AnalyticsTitle;
            DataCollectionInfo.RequestDescription = Resources.AnalyticsRequestDescription;
            DataCollectionInfo.UsageDescription = Resources.AnalyticsUsageDescription;
            DataCollectionInfo.SettingsDescription = Resources.AnalyticsSettingsDescription;
            DataCollectionInfo.PrivacyPolicyStart = Resources.PleaseVisitText + " ";
            DataCollectionInfo.PrivacyPolicyLink = PRIVACY_POLICY_LINK;
            DataCollectionInfo.PrivacyPolicyEnd = " " + Resources.MoreInformationText;
            // The first page has no previous button, while the second page shows one. Each page
            // gets its own policy command instance.
            DataCollectionInfo.IsPreviousButtonVisible = false;
            DataCollectionInfo.OpenPolicyCommand = OpenPolicyCommand();
            DisclosureInfoList.Add(DataCollectionInfo);

            DisclosureInfoModel LocationInfo = new DisclosureInfoModel();
            LocationInfo.ImageUrl = "Location.png";
            LocationInfo.Title = Resources.LocationTitle;
            LocationInfo.RequestDescription = Resources.LocationRequestDescription;
            LocationInfo.UsageDescription = Resources.LocationUsageDescription;
            LocationInfo.SettingsDescription = Resources.LocationSettingsDescription;
            LocationInfo.PrivacyPolicyStart = Resources.PleaseVisitText + " ";
            LocationInfo.PrivacyPolicyLink = PRIVACY_POLICY_LINK;
            LocationInfo.PrivacyPolicyEnd = " " + Resources.MoreInformationText;
            LocationInfo.IsPreviousButtonVisible = true;
            LocationInfo.OpenPolicyCommand = OpenPolicyCommand();
            DisclosureInfoList.Add(LocationInfo);
        }

        internal void ResetGeolocation()
        {
            geoLocationService.ResetGeolocation(Ralsanex.Fip.Models.GeoLocation.GeoLocationModel.Empty);
        }

        private void OnGeolocationPermissionResult()
        {
            // Need to set the locationService after the permissions are allowed.
            SetGeolocationService();

            // Close the disclosure page after the Geolocation Permissions are evaluated.
            // The IsFirstLaunch flag must be turned off AFTER we check the Geolocation Permissions.
            IsFirstLaunch = false;
            ClosePermissionDisclosurePage = true;

            // Next up we need to request permissions for External Storage.
            ValidatePermissionsForExternalStorage();
        }

        /// <summary>
        /// Request permissions for external storage.
        /// </summary>
        private void ValidatePermissionsForExternalStorage()
        {
            // If no MainActivity is registered in the container, the storage permission request is
            // skipped entirely.
            var mainActivity = FipApplicationAndroid.Current.Container.Get<MainActivity>();
            if (mainActivity != null)
                FipApp.CmaxPermissionsObserver.ValidatePermissionsForExternalStorage(mainActivity.OnPermissionResult);
        }

        private void SetGeolocationService()
        {
            // Tracking runs only while the observer reports location permission; otherwise the
            // service is stopped.
            if (FipApp.CmaxPermissionsObserver.ValidateGeoLocation())
            {
                geoLocationService.Start();
            }
            else
            {
                geoLocationService.Stop();
            }
        }

        private ICommand OpenPolicyCommand()
        {
            return new Command(() =>
            {
                // Opening the policy page is marshalled to the main thread each time the command
                // runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Launcher.OpenAsync(new Uri(PRIVACY_POLICY_LINK));
                });
            });
        }
    }
}
