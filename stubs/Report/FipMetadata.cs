// Stand-in for the maker's report engine (Ralsanex.Report), written from the program's callers.
using Ralsanex.Report.Module.Common.Metadata;

namespace Ralsanex.Report.Module.Fip
{
    /// <summary>
    /// The sections a fiber inspection report holds.
    /// </summary>
    public class FipMetadata : MetaData
    {
        /// <summary>
        /// The verdict of the whole measure.
        /// </summary>
        public bool IncludeGlobalStatus { get; set; }

        /// <summary>
        /// Date, probe and instrument.
        /// </summary>
        public bool IncludeGeneralInfo { get; set; }

        public bool IncludeLocations { get; set; }

        /// <summary>
        /// The test configuration.
        /// </summary>
        public bool IncludeParameters { get; set; }

        /// <summary>
        /// The image of each fiber.
        /// </summary>
        public bool IncludeImage { get; set; }

        /// <summary>
        /// The verdict of each zone of each fiber.
        /// </summary>
        public bool IncludeVariableResults { get; set; }

        /// <summary>
        /// The criteria of each zone, with the count of imperfections found.
        /// </summary>
        public bool IncludeSecondVariableResults { get; set; }

        public bool IncludeSecondImage { get; set; }

        public bool IncludeThresholds { get; set; }

        /// <summary>
        /// Job, cable, fiber and custom identifiers, operators and comment.
        /// </summary>
        public bool IncludeIdentifiers { get; set; }

        public bool IncludeGlobalResults { get; set; }

        public bool IncludeDiagnostics { get; set; }

        public bool IncludeFiberSection { get; set; }

        public bool IncludeSettings { get; set; }

        public bool IncludeMarkers { get; set; }

        public bool IncludeInjectionLevel { get; set; }

        /// <summary>
        /// True for the report of a multi-fiber (MPO) measure.
        /// </summary>
        public bool MpoReport { get; set; }
    }
}
