/*
 * Sets up and drives the application's lifecycle on top of an IoC container. The constructor
 * defines the container bindings and lists the types to create eagerly. Initialize then resets
 * images, loads user preferences, runs the sleep command in its wake-up direction, records the
 * device serial number in the test info, and finally resolves the eager types. Start and Pause run
 * the same GoToSleepCommand with false and true, and Destroy disposes images and raises a flag.
 * Subclasses can turn on a simulated probe, read from a file or built in code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Api.Fip.Simulator;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.LiveVideo;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Models.Fip;
using FipApp.Commands;
using Ralsanex.Mvvm;
using FipApp.Controllers;
using FipApp.ViewModels;
using Ralsanex.Fip.ViewModels.Services;
using FipApp.States;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;

namespace Fip.App
{
    /// <summary>
    /// Representes the application
    /// </summary>
    abstract class FipApplication
    {
        /// <summary>
        /// Set only in the constructor; the services and commands used below are resolved through
        /// it.
        /// </summary>
        public IIoc Container { get; private set; }
        /// <summary>
        /// False until Destroy sets it; nothing in this class clears it again.
        /// </summary>
        protected bool ApplicationDetroyed { get; private set; }
        /// <summary>
        /// Maps each type to create at the end of Initialize to its instance; values stay null
        /// until then.
        /// </summary>
        private readonly Dictionary<Type, object> _objectsToInstanciate;

        /// <summary>
        /// Constructor
        /// </summary>
        protected FipApplication(IIoc container, BindingOverrides overrides)
        {
            Container = container;
            
            Bindings.Define(container, overrides);           
            FipApplicationBindings.Define(container);
            // Only ProbeViewModel and CommandsController are listed.
            _objectsToInstanciate = new Dictionary<Type, object>()
            {
                {typeof(ProbeViewModel), null},
                {typeof(CommandsController), null}
            };
        }

        /// <summary>
        /// Initialize application
        /// </summary>
        public virtual void Initialize()
        {
            CmaxV2Measure.ResetImages();
            var storage = Container.Get<IUserPreferencesStorage>();
            var userPreferences = Container.Get<UserPreferencesModel>();
            storage.Load(userPreferences);
            ResumeOrStart();
            var testInfo = Container.Get<NewTestInfo>();
            // Uses the overridable GetPlatformVersion, so a subclass can change the serial number
            // stored here.
            testInfo.SetPlatformSerialNumber(GetPlatformVersion());

            // Runs last, after preferences are loaded and the sleep command has run.
            InstantiateUnreferencedObjects();
        }

        /// <summary>
        /// Resume or start App
        /// </summary>
        protected virtual void ResumeOrStart()
        {
            var command = Container.Get<GoToSleepCommand>();
            // false here and true in Pause select the two directions of the same command.
            command.Execute(false);

        }

        /// <summary>
        /// Start
        /// </summary>
        public virtual void Start()
        {
            // Initialize already calls ResumeOrStart once, so Start only repeats the resume step.
            ResumeOrStart();
        }

        /// <summary>
        /// Go to sleep application
        /// </summary>
        public virtual void Pause()
        {
            var command = Container.Get<GoToSleepCommand>();
            command.Execute(true);
        }

        /// <summary>
        /// Destroy application
        /// </summary>
        public virtual void Destroy()
        {
            CmaxV2Measure.DisposeImages();
            // Set after the images are disposed; subclasses can read it to skip work once
            // destroyed.
            ApplicationDetroyed = true;
        }

        /// <summary>
        /// Gets the platform version
        /// </summary>
        public virtual string GetPlatformVersion()
        {
            // Returns the running device's serial number, not a version string.
            return RunningDevice.Current.SerialNumber;
        }

        private void InstantiateUnreferencedObjects()
        {
            // The keys are copied with ToArray because the loop writes to the dictionary, and
            // writing through the indexer while enumerating the live Keys collection can throw.
            foreach (var type in _objectsToInstanciate.Keys.ToArray())
            {
                // Storing each result keeps a reference to the created object for as long as this
                // application object lives.
                _objectsToInstanciate[type] = Container.Get(type);
            }
        }

        /// <summary>
        /// Static, so a derived constructor can build these overrides and pass them to the base
        /// constructor before an instance exists.
        /// </summary>
        protected static BindingOverrides GetOverrides()
        {
            var bindingOverrides = new BindingOverrides();
            bindingOverrides.AddUserMessageHandler<UserMessageViewModel>();
            bindingOverrides.AddAutonaming<Autonaming>();
            return bindingOverrides;
        }

        /// <summary>
        /// Setup Fip Simulation
        /// </summary>
        protected void InitializeSimulation()
        {
            var simulationConfig = SimulationEnvironment.LoadFromFile();
            // A configuration loaded from file takes precedence; the coded default is used only
            // when loading returns null.
            if (simulationConfig == null)
            {
                simulationConfig = GetSimulationConfig();
            }
            SimulationEnvironment.Setup(simulationConfig);

            // Applied to the same object after Setup, whichever source it came from.
            simulationConfig.DelayMode = DelayMode.NoDelay;
        }

        /// <summary>
        /// Virtual so a subclass can supply other defaults. The default describes one simulated
        /// probe that does not run autonomously.
        /// </summary>
        protected virtual SimulationConfig GetSimulationConfig()
        {
            var simulationConfig = new SimulationConfig()
            {
                DelayMode = DelayMode.NoDelay,
                Fips = new[]
                {
                    new SimulationConfig.Fip()
                    {
                        // The result strings below are passed to the simulator as they are.
                        SimID = 1,
                        ChinaLock = false,
                        FipMode = FipMode.Normal,
                        FipType = ProbeType.Cmax,
                        FirmwareVersion = "6.5.0.40",
                        HardwareVersion = "1.1.0.0",
                        SerialNumber = "WifiSimulator",
                        RunAutonomously = false,
                        Results = new SimulationResults()
                        {
                            Arrangement = "2[12]",
                            InspectionResults = "PF",
                            PolarityResult = "A",
                            ContinuityResults = "FP",
                            SourceResults = "N"
                        }
                    }
                }
            };

            return simulationConfig;
        }
    }
}
