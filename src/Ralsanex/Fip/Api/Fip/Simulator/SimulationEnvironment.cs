/*
 * Holds the process-wide simulation config and the time it last changed. The config is loaded from
 * simulation.xml in a simulation folder under the default data folder, and a factory for
 * FipEnumeratorWifiMock over it is bound in the container. Callers pass a saved time to
 * ChangedSince to learn whether Setup or Update ran since.
 */
using System;
using Ralsanex.Fip.Models.Services;
using System.IO;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    public static class SimulationEnvironment
    {
        public static readonly string SimulationFile;
        public static readonly string SimulationFolder;

        static SimulationEnvironment()
        {
            // The paths come from the container, so it must be ready when this class is first
            // used.
            SimulationFolder = Path.Combine(CmaxApi.Current.Container.Get<IFilesInfo>().DefaultDataFolder, "simulation");
            SimulationFile = Path.Combine(SimulationFolder, "simulation.xml");
        }

        public static SimulationConfig SimulationConfig { get; private set; }
        public static DateTime ChangedDate { get; private set; }

        public static void AttemptSetup()
        {
            SimulationConfig simulationConfig = LoadFromFile();
            if (simulationConfig != null)
                Setup(simulationConfig);
        }

        public static void Setup(SimulationConfig simulationConfig)
        {
            Setup(simulationConfig, false);
        }

        public static void Update()
        {
            // Every call stamps ChangedDate, even when the folder is missing and nothing is saved;
            // save errors only go to the console.
            ChangedDate = DateTime.Now;
            if (Directory.Exists(SimulationFolder))
            {
                try
                {
                    SimulationConfig.Save(SimulationFile);
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public static void Setup(SimulationConfig simulationConfig, bool removeEnumeratorBindings)
        {
            try
            {
                // A null config keeps the stored one but still stamps the date and binds the
                // factory with null; any exception in this method is swallowed.
                if (simulationConfig != null)
                {
                    foreach (SimulationConfig.Fip fip in simulationConfig.Fips)
                    {
                        fip.ParentConfig = simulationConfig;
                    }
                    SimulationConfig = simulationConfig;
                }
                ChangedDate = DateTime.Now;
                if (removeEnumeratorBindings)
                    CmaxApi.Current.Container.UnBind<FipEnumeratorBase>();
                CmaxApi.Current.Container.Bind<FipEnumeratorBase>(() => new FipEnumeratorWifiMock(simulationConfig));
            }
            catch (Exception)
            {
            }
        }

        public static SimulationConfig LoadFromFile()
        {
            try
            {
                // Returns null when the file is missing or cannot be loaded.
                if (File.Exists(SimulationFile))
                    return SimulationConfig.Load(SimulationFile);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }

        public static bool ChangedSince(DateTime dateTime)
        {
            // Strictly later: a time equal to ChangedDate counts as unchanged.
            return dateTime < ChangedDate;
        }
    }
}
