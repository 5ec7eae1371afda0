/*
 * Holds the scripted results a simulated probe reports, as short pattern strings saved to and
 * loaded from XML. The getters index a pattern modulo its length, so a short pattern repeats
 * across any number of fibers or sensors. Empty patterns and unknown characters fall back to a
 * neutral value. Load recreates a missing or unreadable file from the built-in example, and
 * Refresh reloads an instance created by Load when its file gets a newer write time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ralsanex.Fip.Api.Fip.WiFi.Probe.Analysis;
using Ralsanex.Fip.Models;

namespace Ralsanex.Fip.Api.Fip.Simulator
{
    public class SimulationResults
    {
        /// <summary>
        /// Write time of the file when last read; Refresh reloads only when the file is newer than
        /// this.
        /// </summary>
        private DateTime _lastWriteTime = DateTime.MinValue;
        /// <summary>
        /// Set only by Load; for other instances it stays null, File.Exists returns false and
        /// Refresh does nothing.
        /// </summary>
        private string _filename;

        public string Arrangement { get; set; }
        public string InspectionResults { get; set; }
        public string SourceResults { get; set; }
        public string PolarityResult { get; set; }
        public string ContinuityResults { get; set; }
        public DateTime ChangeDate { get; set; }

        public void Save(string filename)
        {
            // Each remark becomes an XML comment placed before the element of the same name,
            // documenting the pattern syntax in the saved file.
            Dictionary<string, string> remarks = new Dictionary<string, string>
            {
                {"Arrangement",  
                 "\r\n" +
                 "\t\tformat: lines[fibers]\r\n" +
                 "\t\tlines and brackets can be omitted if lines == 1\r\n" +
                 "\t\tfibers can be reprensented as either \r\n" +
                 "\t\t\t* a series of 0 and 1 for dark and live fibers\r\n" +
                 "\t\t\t* a series of integer < 0 for dark and > 0 for live fibers.\r\n" +
                 "\t\tsome examples...\r\n" +
                 "\t\tfor 1x12:\r\n" +
                 "\t\t1[111111111111], 111111111111, 1[12], 12\r\n" +
                 "\t\tfor 1x12 (4 live, 4 dark, 4 live)\r\n" +
                 "\t\t1[111100001111], 111100001111, 1[+4-4+4], +4-4+4\r\n" +
                 "\t\tfor 2x12:\r\n" +
                 "\t\t2[111111111111], 111111111111 111111111111, 2[12]"},
                {"InspectionResults", 
                 "\r\n" +
                 "\t\tpossible values: PFE\r\n" +
                 "\t\twhere P==Pass, F==Fail and E==Analysis Error\r\n" +
                 "\t\tthe specified pattern is repeated as needed for any number of fibers. For example: \r\n" +
                 "\t\t\tP==all pass, \r\n" +
                 "\t\t\tPF==alternate Pass/Fail"},
                {"SourceResults", 
                 "\r\n" +
                 "\t\tpossible values: N==Normal, 0==AlwaysOff, 1==AlwaysOn\r\n" +
                 "\t\tthe specified pattern is repeated as needed for the 1st, 2nd and 3rd capture."},
                {"PolarityResult", 
                 "\r\n" +
                 "\t\tpossible values: ABC\r\n" +
                 "\t\tAny other value is interpreted as unknown"},
                {"ContinuityResults", 
                 "\r\n" +
                 "\t\tpossible values: PFU\r\n" +
                 "\t\twhere P==Pass (continuity), F==Fail(NoContinuity) and U==Unknown\r\n" +
                 "\t\tthe specified pattern is repeated as needed for any number of fibers"}
            };
            
            XmlUtil.Serialize(this, filename, remarks);
        }

        public void Refresh()
        {
            if (File.Exists(_filename))
            {
                FileInfo fi = new FileInfo(_filename);
                // Only a strictly newer write time reloads; the values are copied into this
                // instance so every holder of the reference sees them, though ChangeDate is not
                // copied.
                if (fi.LastWriteTime > _lastWriteTime)
                {
                    _lastWriteTime = fi.LastWriteTime;
                    SimulationResults simulationResults = Load(_filename);
                    if (simulationResults != null)
                    {
                        PolarityResult = simulationResults.PolarityResult;
                        ContinuityResults = simulationResults.ContinuityResults;
                        Arrangement = simulationResults.Arrangement;
                        InspectionResults = simulationResults.InspectionResults;
                        SourceResults = simulationResults.SourceResults;
                        MpoConnector = simulationResults.MpoConnector;
                    }
                }
            }
        }

        static public SimulationResults Load(string filename)
        {
            SimulationResults results = null;
            // A name not found as given is looked for in the simulation folder.
            if (!File.Exists(filename))
                filename = Path.Combine(SimulationEnvironment.SimulationFolder, filename);
            try
            {
                results = XmlUtil.DeSerialize<SimulationResults>(filename);
                if (results != null)
                {
                    results._filename = filename;
                    results._lastWriteTime = new FileInfo(filename).LastWriteTime;
                }
            }
            catch(Exception)
            {
                // Any failure, including a missing file or bad XML, keeps a copy of an existing
                // bad file as .invalid, replacing an older copy, then writes and returns the
                // example in its place.
                if (File.Exists(filename))
                    File.Copy(filename, filename + ".invalid", true);
                results = BuildExample(filename);
            }

            return results;
        }

        static internal SimulationResults BuildExample(string filename)
        {
            // Example: polarity A, continuity alternating pass and fail, inspection pass, pass,
            // fail, fail, normal sources, and one row of 12 live fibers.
            SimulationResults results = new SimulationResults
            {
                PolarityResult = "A",
                ContinuityResults = "PF",
                InspectionResults = "PPFF",
                SourceResults = "NNN",
                Arrangement = "111111111111"
            };
            results.Save(filename);
            return results;
        }

        internal FipInspectionResult GetInspectionResult(int index)
        {
            if (string.IsNullOrEmpty(InspectionResults))
                return FipInspectionResult.Error;

            // With "PPFF", index 5 reads position 1, Pass, and index 6 reads position 2, Fail;
            // characters other than P and F, such as E, give Error.
            switch (InspectionResults[index%InspectionResults.Length])
            {
                case 'P': return FipInspectionResult.Pass;
                case 'F': return FipInspectionResult.Fail;
            }
            return FipInspectionResult.Error;
        }

        internal Polarity GetPolarity()
        {
            if (string.IsNullOrEmpty(PolarityResult))
                return Polarity.Unknown;

            // Whole-string match only: "A" to "D" map to a type, while lowercase or longer strings
            // give Unknown.
            switch (PolarityResult)
            {
                case "A": return Polarity.TypeA;
                case "B": return Polarity.TypeB;
                case "C": return Polarity.TypeC;
                case "D": return Polarity.TypeD;
            }
            return Polarity.Unknown;
        }

        internal Continuity GetContinuity(int index)
        {
            if (string.IsNullOrEmpty(ContinuityResults))
                return Continuity.NoPlug;

            // Empty patterns and U or any other character give NoPlug; with "PF", even indexes
            // pass and odd ones fail.
            switch (ContinuityResults[index%ContinuityResults.Length])
            {
                case 'P': return Continuity.Pass;
                case 'F': return Continuity.Fail;
            }
            return Continuity.NoPlug;
        }

        internal SourceStatus GetSourceStatus(int sensorIndex)
        {
            if (string.IsNullOrEmpty(SourceResults))
                return SourceStatus.NoProblem;

            // With "N01", sensor 4 reads position 1, '0', AlwaysOff; N and any other character
            // give NoProblem.
            switch (SourceResults[sensorIndex % SourceResults.Length])
            {
                case '0': return SourceStatus.AlwaysOff;
                case '1': return SourceStatus.AlwaysOn;
            }
            return SourceStatus.NoProblem;
        }

        /// <summary>
        /// Internal, so not serialized; SimulatedFip attaches it when adopting the results.
        /// </summary>
        internal MpoConnector MpoConnector { get; set; }
    }
}
