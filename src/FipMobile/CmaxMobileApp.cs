using System.ComponentModel;

using Xamarin.Forms;

using Ralsanex.Mvvm;

using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Analytics;

using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Files;

using Ralsanex.Fip.Resources.Properties.Fip;

using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;


using FipMobile.Ui.Pages;

using FipMobile.UiNew.Pages;

namespace FipMobile
{
	/// <summary>
	/// Xamarin.Forms application base that drives FipApplicationMobile through the platform start,
	/// sleep and resume callbacks.
	/// </summary>
	abstract class CmaxMobileApp : Application
	{
	    readonly FipApplicationMobile _fipApplication;

	    protected IIoc Container => _fipApplication.Container;

	    protected CmaxMobileApp(FipApplicationMobile fipApplication)
	    {
	        _fipApplication = fipApplication;
	        //Configure must called before getting test subject since we subscribe to its measure received
	        var analyticsTracker = _fipApplication.Container.Get<IAnalyticsTracker>();
	        analyticsTracker.Configure();//Initial call to configure before migration
		}

	    protected override void OnStart()
	    {
	        base.OnStart();

	        _fipApplication.Initialize();

            //Refresh the configure, but doing it now only will access the user preferences once
            //after the migration has been done on the device
	        var analyticsTracker = _fipApplication.Container.Get<IAnalyticsTracker>();
	        var preferences = _fipApplication.Container.Get<UserPreferencesModel>();
	        analyticsTracker.UpdateAnalyticsState(preferences.Analytics);

	        // Set last, once the application is initialized and the analytics state has been
	        // applied from the preferences.
	        MainPage = _fipApplication.Container.Get<SpaPage>();
	    }

		public virtual void Destroy()
		{
			_fipApplication.Destroy();
		}

		protected override void OnResume()
		{
			// The application restarts before base.OnResume runs, just as OnSleep pauses it before
			// base.OnSleep.
			_fipApplication.Start();

		    base.OnResume();
		}

		protected override void OnSleep()
		{
			_fipApplication.Pause();
		    base.OnSleep();
		}
	}
}
