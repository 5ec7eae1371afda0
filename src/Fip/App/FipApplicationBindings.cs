/*
 * Registers the application's view models, controllers, services and commands in the IoC container
 * passed to Define, so that they can later be resolved by type. Nearly every registration is a
 * singleton, meaning one shared instance serves each resolution. StatesBinder is the only type
 * bound to itself without the singleton form. The Rebind calls map one type onto a different
 * concrete type, so code asking for the first type receives the second.
 */
using FipApp.Commands;
using FipApp.Controllers;
using FipApp.Services;
using FipApp.States;
using FipApp.TestFlow;
using FipApp.TestFlow.TestFlow;
using FipApp.ViewModels;
using Ralsanex.Fip.Models.TestParameters;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Mvvm;

namespace Fip.App
{
    /// <summary>
    /// Holds no state; its only member is the registration method.
    /// </summary>
    static class FipApplicationBindings
    {
        /// <summary>
        /// Resolving any type listed here before this method runs cannot use these bindings.
        /// </summary>
        public static void Define(IIoc ioc)
        {
            // The interface is bound to its XML-backed implementation as one shared instance.
            ioc.BindAsSingleton<IXmlTestParameters, XmlTestParameters>();

            ioc.BindToSelfAsSingleton<ApplicationStatesSubject>();
            // Bound without the singleton form, so each resolution may create a new StatesBinder,
            // unlike the shared states subject above it.
            ioc.BindToSelf<StatesBinder>();

            // Requests for the type on the left are served by the shared instance of the type on
            // the right.
            ioc.RebindAsSingleton<DisconnectedViewModel, DetectionController>();
            ioc.RebindAsSingleton<CommandFactory, CommandsController>();
            ioc.RebindAsSingleton<SaveTestHelper, SaveController>();

            ioc.BindToSelfAsSingleton<FipTabViewModel>();
            ioc.BindToSelfAsSingleton<TestConfigViewModelController>();
            ioc.RebindAsSingleton<SelectableMpoConnectorViewModel, ApplicationConnectorViewModel>();
            ioc.RebindAsSingleton<IConnectionService, ApplicationConnectionService>();


            ioc.RebindAsSingleton<IProbeController, ApplicationProbeController>();

            ioc.BindToSelfAsSingleton<MainViewModel>();

            ioc.BindToSelfAsSingleton<IdentificationHubViewModel>();

            // The command objects are shared singletons, so any state they hold is seen by every
            // place that resolves them.
            ioc.BindToSelfAsSingleton<CloseModalIdentificationCommand>();
            ioc.BindToSelfAsSingleton<CloseModalPageCommand>();
            ioc.BindToSelfAsSingleton<CloseModalPageToFipStateCommand>();
            ioc.BindToSelfAsSingleton<CloseModalPageArchiveCommand>();
            ioc.BindToSelfAsSingleton<CloseApplicationCommand>();
            ioc.BindToSelfAsSingleton<GoToLastMeasurementCommand>();
            ioc.BindToSelfAsSingleton<GoToSleepCommand>();
            ioc.BindToSelfAsSingleton<OpenAboutPageCommand>();
            ioc.BindToSelfAsSingleton<OpenAppSettingsPageCommand>();
            ioc.BindToSelfAsSingleton<OpenArchivePageCommand>();
            ioc.BindToSelfAsSingleton<OpenConfigurationPageCommand>();
            ioc.BindToSelfAsSingleton<OpenOpmConfigurationPageCommand>();
            ioc.BindToSelfAsSingleton<OpenHelpPageCommamd>();
            ioc.BindToSelfAsSingleton<OpenIdentificationPageCommand>();
            ioc.BindToSelfAsSingleton<OpenNamingPageCommand>();
            ioc.BindToSelfAsSingleton<OpenResultPageCommand>();
            ioc.BindToSelfAsSingleton<OpenSupportPageCommand>();
            ioc.BindToSelfAsSingleton<OpenAnalysisConfigurationPageCommand>();


            ioc.BindToSelfAsSingleton<TestResultViewModel>();

            ioc.BindToSelfAsSingleton<TestNamingViewModel>();
            ioc.BindToSelfAsSingleton<TestConfigurationViewModel>();
            ioc.BindToSelfAsSingleton<TestIdentificationViewModel>();
            ioc.BindToSelfAsSingleton<TestInfoViewModel>();

            // Both capture-in-progress view models are registered separately, each as its own
            // singleton.
            ioc.BindToSelfAsSingleton<CaptureInProgressViewModel>();
            ioc.BindToSelfAsSingleton<ScanKnobCaptureInProgressViewModel>();

            ioc.BindToSelfAsSingleton<NavigateTestCommand>();
        }
    }

}
