/*
 * Registers the application's services, view models, commands and probe controllers in the IoC
 * container passed to Define. A BindingOverrides object can replace a few services. A null
 * override object is treated as a default one. For each optional slot, a null value keeps a
 * built-in binding, and a non-null value is bound as the singleton for that type. Most types are
 * bound with the singleton forms, so every resolve shares one instance. A few use plain BindToSelf
 * instead. Two pairs are bound so that the concrete type and its abstraction resolve to the same
 * object.
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.Controllers;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Fip.ViewModels.Services;
using Ralsanex.Fip.ViewModels.ViewModels.UserMessages;
using Ralsanex.Fip.ViewModels.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.Capture;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.ViewModels.ViewModels.Mpo;
using Ralsanex.Fip.ViewModels.ViewModels.Tests;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Fip.ViewModels.ViewModels.UserPreferences;

using Ralsanex.Fip.Models.Identifications;

namespace Ralsanex.Fip.ViewModels
{
	public static class Bindings
	{
		/// <summary>
		/// Each override slot is checked on its own. For example, a BindingOverrides whose only set
		/// slot is Analytics binds that value for IAnalyticsTracker and still gets
		/// NullUserMessageHandler, NullPreferenceRepository, NullAutonaming and SettingsService for
		/// the other interfaces.
		/// </summary>
		public static void Define(Mvvm.IIoc ioc, BindingOverrides overrides)
		{
			// Callers may pass null, which behaves exactly like a freshly constructed
			// BindingOverrides.
			if (overrides == null)
				overrides = new BindingOverrides();

			// The identification field mode is chosen through static calls on IdentificationField
			// rather than through a container binding, so it is set even though nothing is bound
			// for it in ioc.
			if (overrides.UseReadonlyIdentificationFields)
			{
				IdentificationField.UseReadonlyIdentificationField();
			}
			else
			{
				IdentificationField.UseDefaultIdentificationField();
			}

			if (overrides.UserMessageHandler == null)
			{
				ioc.BindAsSingleton<IUserMessageHandler, NullUserMessageHandler>();
			}
			else
			{
				ioc.BindAsSingletonWithType<IUserMessageHandler>(overrides.UserMessageHandler);
			}

			if (overrides.Analytics == null)
			{
				ioc.BindAsSingleton<IAnalyticsTracker, NullAnalytics>();
			}
			else
			{
				ioc.BindAsSingletonWithType<IAnalyticsTracker>(overrides.Analytics);
			}

			if (overrides.PreferencesRepository == null)
			{
				ioc.BindAsSingleton<IPreferencesRepository, NullPreferenceRepository>();
			}
			else
			{
				ioc.BindAsSingletonWithType<IPreferencesRepository>(overrides.PreferencesRepository);
			}

			// Unlike the interface slots, the default binds the concrete AutoConnectActivator to
			// itself, and an override is registered under that same class type.
			if (overrides.AutoConnectActivator == null)
			{
				ioc.BindToSelfAsSingleton<AutoConnectActivator>();
			}
			else
			{
				ioc.BindAsSingletonWithType<AutoConnectActivator>(overrides.AutoConnectActivator);
			}

			if (overrides.Autonaming == null)
			{
				ioc.BindAsSingleton<IAutonaming, NullAutonaming>();
			}
			else
			{
				ioc.BindAsSingletonWithType<IAutonaming>(overrides.Autonaming);
			}

			// The default here is SettingsService itself rather than a Null implementation, so
			// settings work without an override.
			if (overrides.SettingsService == null)
			{
				ioc.BindAsSingleton<ISettingsService, SettingsService>();
			}
			else
			{
				ioc.BindAsSingletonWithType<ISettingsService>(overrides.SettingsService);
			}
			
			// Bound with BindToSelf instead of the singleton form. Each TestsBinder keeps the
			// callbacks given to its own Initialize call.
			ioc.BindToSelf<TestsBinder>();

			ioc.BindToSelfAsSingleton<ViewModelFactory>();
			ioc.BindToSelfAsSingleton<CommandFactory>();

			// ConnectionInfo is resolved by fetching ConnectionInfoBase and casting, so both types
			// yield one shared instance. The cast requires ConnectionInfoBase to stay bound to
			// ConnectionInfo or a subclass. Otherwise resolving ConnectionInfo throws
			// InvalidCastException.
			ioc.RebindAsSingleton<ConnectionInfoBase, ConnectionInfo>();
			ioc.BindTypeAsSingleton<ConnectionInfo>(() => (ConnectionInfo)ioc.Get<ConnectionInfoBase>());
			ioc.BindToSelfAsSingleton<FipsListInfo>();
			ioc.BindAsSingleton<IConnectionService, ConnectionService>();

			ioc.BindToSelfAsSingleton<IdentificationService>();
			ioc.BindToSelfAsSingleton<SampleSubject>();
			ioc.BindToSelfAsSingleton<DisconnectedViewModel>();
			ioc.BindToSelfAsSingleton<ConnectionViewModel>();
			ioc.BindToSelfAsSingleton<BatteryViewModel>();
			ioc.BindToSelfAsSingleton<ProbeViewModel>();
			ioc.BindToSelfAsSingleton<LiveVideoViewModel>();
			ioc.BindToSelfAsSingleton<BrightnessViewModel>();
			ioc.BindToSelfAsSingleton<NewTestInfo>();
			ioc.BindToSelfAsSingleton<TestsSubject>();
			ioc.BindToSelfAsSingleton<NextFipTest>();
			// CaptureFipTest, the two edition view models and ResultViewModel use BindToSelf, not
			// BindToSelfAsSingleton, unlike their neighbours.
			ioc.BindToSelf<CaptureFipTest>();
			ioc.BindAsSingleton<NextTestParameter, ApplicationProbeTestParameters>();
			ioc.BindToSelfAsSingleton<FipTestFactory>();
			ioc.BindToSelfAsSingleton<UserPreferencesModel>();
			ioc.BindToSelfAsSingleton<IdentificationProxy>();
			ioc.BindToSelf<TestConfigurationsAndAnalysisConfigurationEditionViewModel>();
			ioc.BindToSelf<AnalysisConfigurationEditionViewModel>();
			ioc.BindToSelfAsSingleton<TestConfigPickerViewModel>();
			ioc.BindToSelfAsSingleton<ConnectorTypePickerViewModel>();
			ioc.BindToSelfAsSingleton<FiberTypePickerViewModel>();
			ioc.BindToSelfAsSingleton<ConnectorSubTypePickerViewModel>();
			ioc.BindToSelfAsSingleton<TipPickerViewModel>();
			ioc.BindToSelfAsSingleton<KeyOrientationPickerViewModel>();
			ioc.BindToSelfAsSingleton<FiberArrangementPickerViewModel>();
			ioc.BindToSelfAsSingleton<StatusBarViewModel>();
			ioc.BindToSelfAsSingleton<DetectionThreadLoop>();
			ioc.BindToSelfAsSingleton<SaveTestHelper>();
			ioc.BindToSelfAsSingleton<TestDisplayViewModel>();
			ioc.BindToSelf<ResultViewModel>();
			ioc.BindToSelfAsSingleton<FocusViewModel>();

			ioc.BindToSelfAsSingleton<AutoBrightnessCommand>();
			ioc.BindToSelfAsSingleton<ChangeBrightnessCommand>();
			ioc.BindToSelfAsSingleton<DisconnectCommand>();
			ioc.BindToSelfAsSingleton<ConnectCommand>();
			ioc.BindToSelfAsSingleton<GotoSettingsCommand>();
			ioc.BindToSelfAsSingleton<CancelAnalysisCommand>();
			ioc.BindToSelfAsSingleton<CreateDumpFileCommand>();
			ioc.BindToSelfAsSingleton<FipAutoAnalysisCommand>();
			ioc.BindToSelfAsSingleton<FipAutoCaptureCommand>();
			ioc.BindToSelfAsSingleton<FipAutoCenterCommand>();
			ioc.BindToSelfAsSingleton<FipAutoFocusCommand>();
			ioc.BindToSelfAsSingleton<FipCaptureButtonCommand>();
			ioc.BindToSelfAsSingleton<FipMfProcessCommand>();
			ioc.BindToSelfAsSingleton<FipMfNewMeasureCommand>();
			ioc.BindToSelfAsSingleton<AskToSaveDirtyMeasureCommand>();
			ioc.BindToSelfAsSingleton<AskToSaveDirtyMeasureAndSaveCommand>();
			
			// Same pattern as ConnectionInfo: MeasureInfoProxy is obtained by casting the
			// IMeasureInfo singleton, so both resolve to one object, as long as IMeasureInfo stays
			// bound to MeasureInfoProxy.
			ioc.BindAsSingleton<IMeasureInfo, MeasureInfoProxy>();
			ioc.BindTypeAsSingleton<MeasureInfoProxy>(() => (MeasureInfoProxy)ioc.Get<IMeasureInfo>());
			ioc.BindToSelfAsSingleton<CancelMpoCaptureCommand>();
			ioc.BindToSelfAsSingleton<ToggleCurrentImageCommand>();
			ioc.BindToSelfAsSingleton<ToggleMagnificationCommand>();
			ioc.BindToSelfAsSingleton<ChangeMagnificationCommand>();
			ioc.BindToSelfAsSingleton<SaveTestConfigCommand>();
			ioc.BindToSelfAsSingleton<ChangeTestConfigCommand>();
			ioc.BindToSelfAsSingleton<ResetAutoFocusCommand>();
			ioc.BindToSelfAsSingleton<SaveTestCommand>();
			ioc.BindToSelfAsSingleton<SaveAsTestCommand>();
			ioc.BindToSelfAsSingleton<AutoSaveTestCommand>();
			ioc.BindToSelfAsSingleton<QuickSaveTestCommand>();
			
			ioc.BindToSelfAsSingleton<GenerateAndSaveAsReportCommand>();
			ioc.BindToSelfAsSingleton<AutoGenerateTestReportCommand>();
			ioc.BindToSelfAsSingleton<GenerateTestReportCommand>();
			ioc.BindToSelfAsSingleton<GenerateAndSaveReportCommand>();
			
			ioc.BindToSelfAsSingleton<SetLedCommand>();
			
			ioc.BindToSelfAsSingleton<EulaViewModel>();
			ioc.BindToSelfAsSingleton<SelectableMpoConnectorViewModel>();
			ioc.BindToSelfAsSingleton<AnalysisProgressViewModel>();
			ioc.BindToSelfAsSingleton<MpoCaptureProcessViewModel>();
			ioc.BindToSelfAsSingleton<ProbeErrorViewModel>();

			ioc.BindToSelfAsSingleton<OpenMeasureCommand>();
			ioc.BindToSelfAsSingleton<LoadMeasureCommand>();
			ioc.BindToSelfAsSingleton<ChangeMeasureTestCommand>();

			ioc.BindToSelfAsSingleton<UserPreferencesViewModel>();
			ioc.BindToSelfAsSingleton<AutonomousProbeCommand>();

			ioc.BindToSelfAsSingleton<OpmObserverBase>();

			// Consumers asking for IProbeController get ProbeControllerProxy. The concrete
			// controllers and ProbeControllerFactory are also bound to themselves as singletons.
			ioc.BindAsSingleton<IProbeController, ProbeControllerProxy>();
			ioc.BindToSelfAsSingleton<SfProbeController>();
			ioc.BindToSelfAsSingleton<TransProbeController>();
			ioc.BindToSelfAsSingleton<MfScanKnobProbeController>();
			ioc.BindToSelfAsSingleton<MfThreeStepsProbeController>();
			ioc.BindToSelfAsSingleton<ProbeControllerFactory>();
			ioc.BindToSelfAsSingleton<MfThreeStepsTransProbeController>();
		}
	}
}
