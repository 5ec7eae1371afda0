/*
 * Reads and writes a JSON document that wraps a list of AnalysisSetup objects with a Format marker
 * and a Version number. Save writes the current AnalysisSetupList to a file or stream.
 * LoadTestConfig parses a file or stream, checks the marker, and on success replaces
 * AnalysisSetupList; on any false result the list is left as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Ralsanex.Fip.Models
{
    /// <summary>
    /// A file of test configurations (JSON list of analysis setups), used to import, export and send them to the probe.
    /// </summary>
    public class TestConfigExportFile
    {
        private const string Format = "FipTestConfigurations";

        public TestConfigExportFile()
            : this(new List<AnalysisSetup>())
        {
        }

        public TestConfigExportFile(List<AnalysisSetup> analysisSetupList)
        {
            // A null list becomes empty, so a saved file always has an AnalysisSetups array that
            // LoadTestConfig accepts.
            AnalysisSetupList = analysisSetupList ?? new List<AnalysisSetup>();
        }

        public List<AnalysisSetup> AnalysisSetupList { get; private set; }

        public void Save(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                Save(stream);
            }
        }

        public void Save(Stream stream)
        {
            var document = new Document { Format = Format, Version = 1, AnalysisSetups = AnalysisSetupList };
            // No byte-order mark is written, and leaveOpen true keeps the caller's stream open
            // after the writer is disposed.
            using (var writer = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 4096, true))
            {
                writer.Write(JsonConvert.SerializeObject(document, Formatting.Indented));
            }
        }

        /// <summary>
        /// Reads the test configurations of a file; false when it is not a test configuration file.
        /// </summary>
        public bool LoadTestConfig(string filePath)
        {
            try
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    return LoadTestConfig(stream);
                }
            }
            catch (IOException)
            {
                // Only IOException, such as a missing file, maps to false; other exceptions reach
                // the caller.
                return false;
            }
        }

        public bool LoadTestConfig(Stream stream)
        {
            try
            {
                // Unlike Save, disposing this reader also closes the given stream.
                using (var reader = new StreamReader(stream))
                {
                    // Replace makes collections read from JSON replace any that constructors
                    // pre-fill, instead of being appended to them.
                    var document = JsonConvert.DeserializeObject<Document>(reader.ReadToEnd(), new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
                    // The JSON text null gives a null document; a null document, another Format or
                    // no AnalysisSetups fails without touching AnalysisSetupList.
                    if (document == null || document.Format != Format || document.AnalysisSetups == null)
                    {
                        return false;
                    }

                    // Null entries are dropped, so [a, null, b] loads two setups.
                    AnalysisSetupList = document.AnalysisSetups.Where(x => x != null).ToList();
                    return true;
                }
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private class Document
        {
            public string Format { get; set; }

            public int Version { get; set; }

            public List<AnalysisSetup> AnalysisSetups { get; set; }
        }
    }
}
