/*
 * Registers the mobile app's pages, views, view models, commands, import services and cache types
 * in the IoC container. MobileBindings runs first. Rebind calls then replace the existing measure
 * repository and tests subject with the CMax variants. Types are split between singletons, which
 * share one instance and its state, and plain self-bindings.
 */
using Xamarin.Forms;

using Ralsanex.Mvvm;

using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Services;

using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Ralsanex.Fip.ViewModels.Models;

using Ralsanex.Fip.Api;
using Ralsanex.Fip.Api.Files;

using Ralsanex.Catalog.Fip.ViewModels.Identification;


using Ralsanex.Fip.Resources.Properties.Fip;

using FipApp.ViewModels;

using FipMobile.Ui.Pages;
using FipMobile.Ui.Commands;
using FipMobile.UiNew;
using FipMobile.UiNew.Pages;
using FipMobile.File.Cache;
using FipMobile.File.Import;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Controls;
using FipMobile.Ui.Controls.LiveVideo;
using FipMobile.UiNew.Mpo.Steps;
using FipMobile.UiNew.Mpo;

using FipMobile.Files; 
using FipMobile.ViewModels;
using FipMobile.ViewModels.Ui;
using FipMobile.ViewModels.Archive;
using FipMobile.ViewModels.ApplicationMenu.ApplicationSettings;
using FipMobile.UiNew.LiveVideo;

namespace FipMobile
{
	public static class FipApplicationMobileBindings
    {
        public static void Define(IIoc container)
        {
            // Shared mobile bindings come first, so everything registered below is added on top of
            // them.
            MobileBindings.Define(container);

		    // Anything asking for UserMessageView gets the single UserMeassageViewAcr instance.
		    container.BindAsSingleton<UserMessageView,UserMeassageViewAcr>();

		    container.BindToSelfAsSingleton<CmaxFileCacheController>();
		    container.BindToSelfAsSingleton<MySimpleCache>();

		    // The cache database path is read inside the factory, so IFilesInfo is resolved when a
		    // connection string is requested, not at registration. The true flag is sqlite-net's
		    // option to store DateTime values as ticks.
		    container.Bind(() =>
		                       {
		                           var connectionString = container.Get<IFilesInfo>().CacheDatabaseFilePath;
		                           return new SQLite.SQLiteConnectionString(connectionString, true);
		                       });

		    // Rebind replaces any earlier registration, so consumers of FileMeasureRepository
		    // receive the CMax repository.
		    container.RebindAsSingleton<FileMeasureRepository, CMaxMeasuresRepository>();
		    // The callback calls Initialize on the CmaxTestsSubject the container creates, so
		    // consumers get it already initialized.
		    container.RebindAsSingleton<TestsSubject, CmaxTestsSubject>((ioc, s) => s.Initialize());

		    // The import services are singletons, so every importer shares the same instances.
		    container.BindToSelfAsSingleton<CMax2ImportService>();
		    container.BindToSelfAsSingleton<TestConfigImportService>();
		    container.BindToSelfAsSingleton<MainEntranceImporter>();
		    container.BindToSelfAsSingleton<FipKeyImportService>();

		    // Identification, archive and settings pages, plus related view models and commands,
		    // use plain self-bindings rather than the singleton form.
		    container.BindToSelf<IdentificationHubPage>();
		    container.BindToSelf<TabIdentificationPage>();
		    container.BindToSelf<ModalAutonamingPage>();
		    container.BindToSelf<IdentificationViewModel>();
		    container.BindToSelf<IdentificationAddressSetCommand>();
		    container.BindToSelf<TabbedArchivePage>();
		    container.BindToSelf<ApplicationSettingsPage>();
		    container.BindToSelf<HelpPage>();
		    container.BindToSelf<SupportPage>();
		    container.BindToSelf<AboutPage>();
		    container.BindToSelf<OpenAnalysisConfigurationButton>();

		    // These shell pages and shared views are singletons, so all resolutions reuse one
		    // instance with its state.
		    container.BindToSelfAsSingleton<ApplicationPage>();
			container.BindToSelfAsSingleton<SpaPage>();
			container.BindToSelfAsSingleton<FirmwareUpdateInProgressView>();
		    container.BindToSelfAsSingleton<FileMigrationInProgressView>();
		    container.BindToSelfAsSingleton<ToolbarView>();
		    container.BindToSelfAsSingleton<MeasureImageView>();

		    container.BindToSelf<IdentificationPage>();
		    container.BindToSelf<AutonamingPage>();
		    container.BindToSelf<CMaxArchivePage>();
		    container.BindToSelf<ReportArchivePage>();
		    container.BindToSelf<ReportPage>();
			container.BindToSelf<SpaView>();
			container.BindToSelf<EulaPage>();
			container.BindToSelf<OpenSourceLicensesPage>();


		    // The settings view model and its individual section view models.
		    container.BindToSelf<ApplicationSettingsUserPreferencesViewModel>();
			container.BindToSelf<SavingSectionViewModel>();
			container.BindToSelf<SharingSectionViewModel>();
			container.BindToSelf<AnalyticsSectionViewModel>();
		    container.BindToSelf<MultiFiberViewModel>();
			container.BindToSelf<RestoreFactorySectionViewModel>();

		    // Archive and toolbar view models are shared, so every page bound to them sees the
		    // same state.
		    container.BindToSelfAsSingleton<CMaxArchiveViewModel>();
		    container.BindToSelfAsSingleton<ReportArchiveViewModel>();
	    	container.BindToSelfAsSingleton<ToolbarViewModel>();
	    	container.BindToSelfAsSingleton<PermissionDisclosureViewModel>();

		    // The share commands use plain bindings, while the report display commands are
		    // singletons.
		    container.BindToSelf<ShareFileCmd>();
		    container.BindToSelf<ShareCurrentMeasureCmd>();
		    container.BindToSelfAsSingleton<DisplayReportCmd>();
		    container.BindToSelfAsSingleton<DisplayOrGenerateReportCmd>();

		    // The type is written with its full namespace.
		    container.BindToSelfAsSingleton<FipMobile.Utilities.PdfHandler>();

		    // Singletons for the MPO capture flow: step factory, probe and live video views,
		    // capture instructions and analysis views.
		    container.BindToSelfAsSingleton<StepViewFactory>();
		    container.BindToSelfAsSingleton<MpoProbeView>();
		    container.BindToSelfAsSingleton<MpoFiberLiveVideoView>();
		    container.BindToSelfAsSingleton<CaptureProcessView>();
		    container.BindToSelfAsSingleton<CaptureInstructionView>();
		    container.BindToSelfAsSingleton<AnalysisNavigableMpoMeasureImageView>();
		    container.BindToSelfAsSingleton<AnalysisProgressView>();
		    container.BindToSelfAsSingleton<OpenArchivePageCmd>();
		}
	}
}
