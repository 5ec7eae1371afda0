/*
 * Registers the mobile views, view models and services that FipApplicationMobileBindings builds
 * on, calling the FFImageLoading renderer initialization before any binding. Abstract view types
 * are mapped to single-probe implementations. Views and services that carry state are singletons.
 * Pages and small controls use plain self-bindings.
 */
using Ralsanex.Mvvm;

using Ralsanex.Fip.Models;
using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.Models;


using FipMobile.Ui.Controls;
using FipMobile.Ui.Controls.LiveVideo;
using FipMobile.Services.GeoLocation;

using FipMobile.ViewModels.Ui;
using FipMobile.Ui.Pages;

using FipMobile.UiNew.Pages;
using FipMobile.UiNew.LiveVideo;
using Xamarin.Forms;
using Xamarin.Essentials;
using FFImageLoading.Forms.Platform;

namespace FipMobile
{
	static class MobileBindings
    {
	    public static void Define(IIoc container)
        {
			// Must run before FFImageLoading cached images are rendered.
			CachedImageRenderer.Init(true);

		    container.BindToSelfAsSingleton<ViewFactory>();
			container.BindToSelfAsSingleton<NavigationLayout>();
			container.BindToSelf<ProbeControlsView>();
			container.BindToSelf<ProbeControlsDownArrowView>();
		    container.BindToSelf<ProbeControlsUpArrowView>();
		    container.BindToSelf<BrightnessView>();

		    // Code asking for the generic disconnected or live-video view receives the
		    // single-probe versions as shared instances.
		    container.BindAsSingleton<DisconnectedView,SingleProbeDisconnectedView>();
		    container.BindAsSingleton<FiberLiveVideoView,SingleFiberLiveVideoView>();

			container.BindToSelf<SegmentedViewModelAdapter>();

		    container.BindToSelfAsSingleton<MeasureView>();
		    container.BindToSelfAsSingleton<ProbeView>();

		    container.BindToSelf<LiveVideoFocusView>();
		    container.BindToSelf<FocusView>();
		    container.BindToSelf<BatteryLevelView>();

		    container.BindToSelfAsSingleton<ConnectionInProgressView>();

		    container.BindToSelf<TestInfoView>();
		    container.BindToSelf<TestInfoViewContainer>();

		    container.BindToSelfAsSingleton<CaptureInProgressView>();

		    // Both location services are singletons. FipApplicationMobile resolves
		    // GeoLocationService on each pause and resume, and this keeps its token source and
		    // cached position between those calls.
		    container.BindToSelfAsSingleton<LocationService>();

		    container.BindToSelfAsSingleton<GeoLocationService>();

		    container.BindToSelf<TestConfigurationsPage>();
		    container.BindToSelf<ResultPage>();
		    container.BindToSelf<ModalIdentificationPage>();
		}
	}
}
