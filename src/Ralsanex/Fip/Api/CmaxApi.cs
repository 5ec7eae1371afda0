/*
 * Builds a Ninject-backed container and exposes one lazily created API object whose Fip and
 * Analyzer sub-APIs are also resolved from that container on first use. Reading Current runs
 * Initialize(null) if no container exists yet, then resolves ICmaxApi, which BindTypes maps to
 * this class as a singleton. BindTypes first wraps a fresh kernel and publishes it through the
 * static Ioc field. It then registers generic services, and its call to BindTypesInternal rebinds
 * the user preferences storage and file management component to Android versions. Because of that,
 * the order of registrations inside BindTypes matters.
 */
using Ninject;
using Ralsanex.Fip.Api.Abstractions;
using Ralsanex.Fip.Api.Files;
using Ralsanex.Fip.Api.Fip;
using Ralsanex.Fip.Api.Framework;
using Ralsanex.Fip.Api.Serialization;
using Ralsanex.Fip.WiFi.Probe.LiveVideo;
using Ralsanex.Mvvm;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Files;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Api.Analyzer;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.Measure;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Api.Serialization.TestConfigs;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.TestConfigurations;
using Ralsanex.Fip.Api.TestConfigurations;
using Ralsanex.Fip.Api.Serialization.Identification;
using Ralsanex.Fip.Api.Serialization.UserPreferences;
using Ralsanex.Fip.Api.Serialization.Probes;
using Ralsanex.Fip.Api.FipKey;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.WiFi;
using Ralsanex.Fip.Models.WiFi;

namespace Ralsanex.Fip.Api
{
	public class CmaxApi: ICmaxApi
	{
		internal static IKernel Kernel;
		internal static IIoc Ioc;

		private static Lazy<ICmaxApi> _current;
		private Lazy<IFipApi> _fipApi;
		private Lazy<IAnalyzerApi> _analyzerApi;

		/// <summary>
		/// Rebinds services that BindTypes has already bound generically, so it must run after
		/// those generic bindings.
		/// </summary>
		private static void SpecificBindTypesInternal(IIoc container)
		{

			container.RebindAsSingleton<IUserPreferencesStorage, UserPrefsStorage>((ioc, UserPrefsStorage) =>
			{
				// Unlike the generic binding in BindTypes, which passes an empty string, this
				// passes the Android application's package name. It reads the static Ioc field
				// rather than the callback's container argument.
				UserPrefsStorage.Initialize(Ioc.Get<IPreferencesRepository>(), RunningDevice.Current.GetAppContext<global::Android.Content.Context>().PackageName);
			});

			container.BindAsSingleton<IFilesInfo, FileInfoAndroid>();
			container.RebindAsSingleton<IFileManagementComponent, FileManagementComponentAndroid>();
		}

		/// <summary>
		/// Bind all types needed for CmaxApi
		/// </summary>
		/// <param name="container"></param>
		private static void BindTypesInternal(IIoc container)
		{
			container.BindAsSingleton<FipEnumeratorBase, SingleFipEnumeratorWiFi>();
			// A dummy connector and a null Wi-Fi permission are registered here, so resolving
			// these interfaces from this container yields those types.
			container.BindAsSingleton<INetworkConnector, DummyNetworkConnector>();
			container.BindAsSingleton<WiFi.IWiFiPermission, WiFi.NullWiFiPermission>();
			SpecificBindTypesInternal(container);
			container.BindAsSingleton<ILiveVideoStrategy, LiveVideoStrategyRawOnly>();
			// These three use plain Bind rather than singleton scope, unlike the bindings around
			// them.
			container.Bind<ICommandProcessor, CommandProcessor>();
			container.Bind<AnalyzerFactory, AnalyzerFactoryXam>();
			container.Bind<Files.IZipArchiveService, Files.ZipArchiveService>();
		}

		public IIoc Container
		{
			get
			{
				// Resolves IIoc, which BindTypes binds as a constant to the same wrapper stored in
				// Ioc, so this returns that wrapper.
				return Ioc.Get<IIoc>();
			}
		}

		IFipApi ICmaxApi.Fip
		{
			// The Fip sub-API is resolved from Ioc only on the first read and cached afterwards by
			// the Lazy.
			get => _fipApi.Value;
		}

		IAnalyzerApi ICmaxApi.Analyzer
		{
			get => _analyzerApi.Value;
		}

		static CmaxApi()
		{
			// The factory runs once, because the Lazy caches its result. A later Initialize call
			// builds a new kernel, but Current keeps returning the instance created from the
			// earlier one.
			_current = new Lazy<ICmaxApi>(() => {
				if (Ioc == null)
				{
					// A null argument becomes an empty BindingOverrides, so the file selector
					// falls back to NullFileSelector.
					Initialize(null);
				}

				return Ioc.Get<ICmaxApi>();
			});
		}

		public static ICmaxApi Current => _current.Value;

		public CmaxApi()
		{
			// Resolution is deferred, so Ioc must still be set when Fip or Analyzer is first read.
			_fipApi = new Lazy<IFipApi>(() => Ioc.Get<IFipApi>());
			_analyzerApi = new Lazy<IAnalyzerApi>(() => Ioc.Get<IAnalyzerApi>());
		}

		public static void Initialize(BindingOverrides overrides)
		{
			// Each call replaces Kernel and, through BindTypes, Ioc, discarding all earlier
			// bindings.
			Kernel = new StandardKernel();
			BindTypes(overrides);

		}

		/// <summary>
		/// bind all type needed
		/// </summary>
		private static void BindTypes(BindingOverrides overrides)
		{
			IocNinject CmaxIocXam = new IocNinject(Kernel);
			// Binding the wrapper as a constant makes the Container property return this exact
			// instance.
			CmaxApi.Kernel.Bind<IIoc>().ToConstant(CmaxIocXam).InSingletonScope();

			//IoC will always reload bundles in order that includes App at the end, so we can bundle first
			//our layer and then app or native bundle with the actual type defined for UserPreferenciesStorage
			Ioc = CmaxIocXam;
			if (overrides == null)
			{
				overrides = new BindingOverrides();
			}

			// Called before any of the registrations below.
			Bindings.Define(Ioc);

			// The generic preferences binding passes an empty name; SpecificBindTypesInternal
			// later rebinds this service with the package name.
			Ioc.BindAsSingleton<IUserPreferencesStorage, UserPrefsStorage>((ioc, UserPrefsStorage) =>
			{
				UserPrefsStorage.Initialize(Ioc.Get<IPreferencesRepository>(), "");
			});

            Ioc.BindAsSingleton<IFileManagementComponent, FileManagementComponent>();

			// IDrawingService resolves to the existing DrawingServiceBase.Current object rather
			// than a newly built one.
			Ioc.BindToMethodToSelfAsSingleton<IDrawingService>(DrawingServiceBase.Current);
			Ioc.BindToSelfAsSingleton<WiFiMeasureAndImageAccessor>();
			BindTypesInternal(Ioc);

			Ioc.BindAsSingleton<IMeasureContructor, MeasureConstructor>();
			Ioc.BindAsSingleton<IProbeConfigurationRepository, ProbeConfigurationRepository>();
			Ioc.BindAsSingleton<ITestConfigRepository, TestConfigRepository>();
			Ioc.BindToSelfAsSingleton<TestConfigImporter>();
			Ioc.BindToSelfAsSingleton<FipKeyImporter>();
			Ioc.BindToSelfAsSingleton<FileFipKeyRepository>();
            Ioc.BindToSelfAsSingleton<FileMeasureRepository>();
            Ioc.BindToSelfAsSingleton<ReportsRepository>();
            Ioc.BindAsSingleton<IFileRepository, SelectorFileRepository>();
			Ioc.BindAsSingleton<IFileService, FileService>();
			Ioc.BindToSelfAsSingleton<DumpFileGenerator>();

			Ioc.BindToSelfAsSingleton<IdentificationStorage>();
			// The callback calls Load on the repository, so stored identifications are loaded when
			// the singleton is built.
			Ioc.BindAsSingleton<IIdentificationRepository, IdentificationRepository>((ioc, Ident) => {
				Ident.Load();
			});

			// The override only affects the file selector; a null value gets the no-op
			// NullFileSelector.
			if (overrides.FileSelector == null)
			{
				Ioc.BindAsSingleton<IFileSelector, NullFileSelector>();
			}
			else
			{
				// Binds IFileSelector to the runtime type supplied in the overrides, still as a
				// singleton.
				Ioc.BindAsSingletonWithType<IFileSelector>(overrides.FileSelector);
			}

			Ioc.BindAsSingleton<IWorkingMeasure, CmaxWorkingMeasure>();
			Ioc.BindAsSingleton<IMeasureBuilder, MeasureBuilder>();
			// This is the binding that the Current lazy resolves.
			Ioc.BindAsSingleton<ICmaxApi, CmaxApi>();
			Ioc.BindAsSingleton<IFipApi, Fip.FipApi>();
			Ioc.BindAsSingleton<IAnalyzerApi, Analyzer.AnalyzerApi>();

			Ioc.BindToSelfAsSingleton<FipEnumerators>();
			Ioc.BindToSelfAsSingleton<FipCommandInterfaceFactory>();
			// Command interfaces and descriptors use plain BindToSelf, so they are not
			// singleton-scoped like their factories.
			Ioc.BindToSelf<FipCommandInterfaceWiFi>();
			Ioc.BindToSelfAsSingleton<ConnectionInfoBase>();
			Ioc.BindToSelfAsSingleton<FipDescriptorFactory>();
			Ioc.BindToSelf<FipDescriptorWiFiBase>();
			Ioc.BindAsSingleton<IProbeErrorCodeInterpreter, ProbeErrorCodeInterpreter>();
			Ioc.BindAsSingleton<ITestConfigurationsFactory, Models.TestConfigurations.TestConfigurationsFactory>();
			Ioc.BindToSelfAsSingleton<AllTestConfigurations>();
			Ioc.BindToSelf<TestFlowTestConfigurations>();
		}
	}
}
