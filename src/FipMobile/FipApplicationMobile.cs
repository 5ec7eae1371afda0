/*
 * Mobile application that builds its IoC container through CmaxApi, adds mobile bindings on top of
 * the base ones and ties the geolocation service to the app lifecycle. InitDeviceInfo publishes
 * device info and passes the app version to the permission and EULA view models. ResumeOrStart
 * relies on the permission view model that InitDeviceInfo stores. Initialize finishes base setup
 * and makes sure the application state leaves NotSet.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Ralsanex.Mvvm;

using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Files;
using Fip.App;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.Models;

using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Resources.Properties.Fip;

using Ralsanex.Catalog.Fip.ViewModels.Identification;


using FipApp;
using FipApp.States;

using FipMobile.Ui.Controls;
using FipMobile.Ui.Commands;
using FipMobile.Ui.Pages;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Controls.LiveVideo;
using FipMobile.UiNew.Pages;
using FipMobile.UiNew.LiveVideo;
using FipMobile.UiNew.Mpo;

using FipMobile.Utilities;
using FipMobile.Services;
using FipMobile.Services.GeoLocation;
using FipMobile.File.Import;
using FipMobile.File.Cache;
using FipMobile.Files;
using FipMobile.ViewModels;
using FipMobile.ViewModels.Ui;
using FipMobile.ViewModels.Archive;
using FipMobile.ViewModels.ApplicationMenu.ApplicationSettings;

namespace FipMobile
{
	class FipApplicationMobile : FipApplication
    {
		string appVersion = null;
		PermissionDisclosureViewModel permissionDisclosureViewModel;

		/// <summary>
		/// The new modifier hides the base member of the same name. It simply returns the shared
		/// overrides.
		/// </summary>
		protected static new BindingOverrides GetXamOverrides() =>FipApplication.GetOverrides();

		/// <summary>
		/// InitializeContainer is evaluated as a constructor argument, so CmaxApi is initialized
		/// before the base constructor receives its container.
		/// </summary>
		protected FipApplicationMobile(BindingOverrides overrides)
			: this(InitializeContainer(overrides),overrides)
			{}

	    protected FipApplicationMobile(IIoc container,BindingOverrides overrides)
		    :base(container,overrides)
		{
		    // Mobile bindings are added after the base constructor has run, so any bindings it set
		    // up are already in place.
		    FipApplicationMobileBindings.Define(container);
		}

	    protected static IIoc InitializeContainer(BindingOverrides overrides)
		{
			CmaxApi.Initialize(overrides);
			return CmaxApi.Current.Container;
		}

		/// <summary>
		/// Starts or stops geolocation according to the permission check before the base resume
		/// logic runs. On refusal the permission view model's geolocation is reset first.
		/// </summary>
		protected override void ResumeOrStart()
		{
			if (CmaxPermissionsObserver.ValidateGeoLocation())
			{
				EnableGeoLocation(true);
			}
			else
			{
				permissionDisclosureViewModel.ResetGeolocation();
				EnableGeoLocation(false);
			}

			base.ResumeOrStart();
		}

		/// <summary>
		/// Geolocation polling stops whenever the app pauses.
		/// </summary>
		public override void Pause()
		{
			base.Pause();
			EnableGeoLocation(false);
		}

		/// <summary>
		/// GeoLocationService is registered as a singleton, so each call starts or stops the same
		/// instance and its state.
		/// </summary>
		void EnableGeoLocation(bool enable)
		{
			var service = Container.Get<GeoLocationService>();
			if (enable)
				service.Start();
			else
				service.Stop();
		}

	    /// <summary>
	    /// Stores the permission view model in a field, and ResumeOrStart later uses it, so this
	    /// must run before that path is taken.
	    /// </summary>
	    protected void InitDeviceInfo(IIoc container)
		{
			var deviceInfo = container.Get<IDeviceInfo>();
			DeviceInfo.Current = deviceInfo;
			appVersion = deviceInfo.AppVersion();
			permissionDisclosureViewModel = container.Get<PermissionDisclosureViewModel>();
			permissionDisclosureViewModel.AppVersion = appVersion;

			var eulaViewModel = container.Get<EulaViewModel>();
			eulaViewModel.AppVersion = appVersion;
		}
		
		public override void Initialize()
		{
			base.Initialize();
			
		    // Turns off iOS accessibility scaling for named font sizes across the application.
		    Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetEnableAccessibilityScalingForNamedFontSizes (false);

		    var applicationStatesSubject = Container.Get<ApplicationStatesSubject>();
            // Only a NotSet state is moved to Disconnected, so a state set during base
            // initialization is kept.
            if(applicationStatesSubject.ApplicationState == ApplicationState.NotSet)
                applicationStatesSubject.SetApplicationState(ApplicationState.Disconnected);
        }
    }
}
