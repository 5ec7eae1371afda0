/*
 * Describes the simulated setup as an XML-serializable object: a delay mode plus one Fip entry per
 * simulated probe, each with identity, versions and results. Load restores each Fip's link to its
 * parent, which XmlSerializer does not write because it is internal. BuildExample writes a
 * two-probe config and a sample results file into the simulation folder.
 */
using System;
using System.IO;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    public class SimulationConfig
    {
        public class Fip
        {
            public int SimID { get; set; }
            public bool RunAutonomously { get; set; }
            public bool ChinaLock { get; set; }
            public Models.Fip.FipMode FipMode { get; set; }
            public ProbeType FipType { get; set; }
            public string SerialNumber { get; set; }
            public string FirmwareVersion { get; set; }
            /// <summary>
            /// Internal, so XmlSerializer never saves it; it lives only as long as this object and
            /// overrides FirmwareVersion in GetFirmwareVersion.
            /// </summary>
            internal string UpdatedFirmwareVersion { get; set; }
            public string HardwareVersion { get; set; }
            public string ResultsFile { get; set; }
            public SimulationResults Results { get; set; }

            internal string SSID
            {
                // Joins the probe name and serial with a colon, e.g. serial "polarity" gives the
                // name followed by ":polarity".
                get { return string.Format("{0}:{1}", ProbeName.AsString(FipType), SerialNumber); }
            }

            internal SimulationConfig ParentConfig { get; set; }

            internal Version GetFirmwareVersion()
            {
                return ParseVersion(string.IsNullOrEmpty(UpdatedFirmwareVersion) ? FirmwareVersion : UpdatedFirmwareVersion);
            }

            internal Version GetHardwareVersion()
            {
                return ParseVersion(HardwareVersion);
            }

            private Version ParseVersion(string versionString)
            {
                if (string.IsNullOrEmpty(versionString))
                    return null;
                return new Version(versionString);
            }
        }

        public DelayMode DelayMode { get; set; }
        public Fip[] Fips { get; set; }

        public void Save(string filename)
        {
            XmlUtil.Serialize(this, filename);
        }

        public static SimulationConfig Load(string filename)
        {
            SimulationConfig simulationConfig = XmlUtil.DeSerialize<SimulationConfig>(filename);
            foreach (Fip fip in simulationConfig.Fips)
            {
                // ParentConfig is not serialized, so each probe's link is restored here;
                // SimulatedFip reads the delay mode through it.
                fip.ParentConfig = simulationConfig;
            }
            return simulationConfig;
        }

        static internal SimulationConfig BuildExample(string simFilename, string resFilename)
        {
            SimulationConfig simulationConfig = new SimulationConfig
            {
                DelayMode = DelayMode.Fast,
                Fips = new []{
                new Fip
                {
                    FipMode = Models.Fip.FipMode.Production,
                    FipType = ProbeType.Universal,
                    SerialNumber = "polarity",
                    HardwareVersion = "1.1.0.0",
                    FirmwareVersion = "6.5.0.0",
                    ResultsFile = resFilename,
                    ChinaLock = false,
                },
                new Fip
                {
                    FipMode = Models.Fip.FipMode.Production,
                    FipType = ProbeType.Universal,
                    SerialNumber = "no polarity",
                    HardwareVersion = "1.1.0.0",
                    FirmwareVersion = "6.4.0.26",
                    ChinaLock = false,
                    ResultsFile = resFilename,
                }}
            };
            // The config keeps the results file name as given while the file is written inside the
            // simulation folder; SimulationResults.Load falls back to that folder when the bare
            // name is not found. ParentConfig is not set on the returned object.
            simulationConfig.Save(Path.Combine(SimulationEnvironment.SimulationFolder, simFilename));
            SimulationResults.BuildExample(Path.Combine(SimulationEnvironment.SimulationFolder, resFilename));
            return simulationConfig;
        }
    }
}
