/*
 * Builds the Android application. Before the base constructor runs, GetAndroidOverrides creates
 * the thread pool runner, the running device and the permission handler, and adds the Android
 * preferences repository to the overrides. The constructor then binds the Android implementations
 * as singletons and initialises device info. It starts the log in the log folder and, when the
 * environment variable FIPMOBILE_SIMULATION is exactly "1", starts the simulation.
 */
using System;
using FipMobile.Droid.File.Import;
using FipMobile.Droid.Sharing;
using FipMobile.Droid.Repositories;
using FipMobile.Droid.Utilities;
using FipMobile.File.Import;
using FipMobile.Sharing;
using FipMobile.Utilities;
using Ralsanex.Fip.Api.Measures;
using Ralsanex.Fip.Api.Reports;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Mvvm;

namespace FipMobile.Droid
{
    /// <summary>
    /// The application on Android: the device, thread and permission services, the Android classes bound in the
    /// container, the log (rotating files in the log folder), and the probe simulator when the setting FIPMOBILE_SIMULATION is 1.
    /// </summary>
    class FipApplicationAndroid : FipApplicationMobile
    {
        public const string SimulationSetting = "FIPMOBILE_SIMULATION";

        public static FipApplicationAndroid Current { get; private set; }

        public FipApplicationAndroid()
            : base(GetAndroidOverrides())
        {
            // AndroidPermissionsHandler reads Current to reach the container and get the main
            // activity.
            Current = this;
            Container.BindAsSingleton<IDeviceInfo, DeviceInfoAndroid>();
            Container.BindAsSingleton<IKeyboardHelper, DroidKeyboardHelper>();
            Container.BindAsSingleton<IImagesUtilities, ImageUtilitiesAndroid>();
            Container.BindAsSingleton<ShareComponent, ShareComponentAndroid>();
            Container.BindAsSingleton<ISingleFileImporter, AndroidSingleFileImporter>();
            Container.BindAsSingleton<FileImportCommand, AndroidFileImportCommand>();
            // The container calls this when it creates the service, so the report service starts
            // with MeasureExtensions.GetSaveData.
            Container.BindAsSingleton<IReportService, ReportService>((ioc, service) => service.Initialize(MeasureExtensions.GetSaveData), null);
            InitDeviceInfo(Container);
            Log.Initialize(new FileWriter(System.IO.Path.Combine(Container.Get<IFilesInfo>().LogFolder, "FipMobile.log"), "\t", LogLevel.Info), "FipMobile");

            if (Environment.GetEnvironmentVariable(SimulationSetting) == "1")
            {
                InitializeSimulation();
            }
        }

        private static Ralsanex.Fip.Models.BindingOverrides GetAndroidOverrides()
        {
            // This is evaluated as the base constructor's argument, so these objects exist before
            // the base constructor runs.
            TaskRunnerThreadPool.Create(new FormsUiThreadSynchronizer());
            // These objects are not stored here; AndroidPermissionsHandler, for one, keeps itself
            // in its own Current.
            new AndroidRunningDevice();
            new AndroidPermissionsHandler();

            var overrides = GetXamOverrides();
            overrides.AddPreferencesRepository<PreferencesRepositoryAndroid>();
            return overrides;
        }
    }
}
