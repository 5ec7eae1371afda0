// Stand-in for the maker's report engine (Ralsanex.Mxp, the measure exchange files), written from the program's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using Ralsanex.Mxp.Module.Common;
using Unit = Ralsanex.Report.Module.Common.Metadata.Unit;

namespace Ralsanex.Mxp.Module.Fip
{
    /// <summary>
    /// How the exchange files of a fiber inspection measure are written: file name, units, date formats.
    /// </summary>
    public class FipMetadata
    {
        public string Type { get; set; }

        public EDistanceUnit DistanceUnit { get; set; }

        /// <summary>
        /// Name of the measure file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Offset of the measure's time zone from UTC, in ticks.
        /// </summary>
        public long TimeZoneTicks { get; set; }

        public string DateFormat { get; set; }

        public string TimeFormat { get; set; }

        public bool GenerateSplitMeasures { get; set; }

        public Unit PowerUnit { get; set; }

        /// <summary>
        /// The settings by name, as the file builders take them.
        /// </summary>
        public Dictionary<string, string> AsDictionary()
        {
            return new Dictionary<string, string>
            {
                { nameof(Type), Type },
                { nameof(DistanceUnit), DistanceUnit.ToString() },
                { nameof(FileName), FileName },
                { nameof(TimeZoneTicks), TimeZoneTicks.ToString(CultureInfo.InvariantCulture) },
                { nameof(DateFormat), DateFormat },
                { nameof(TimeFormat), TimeFormat },
                { nameof(GenerateSplitMeasures), GenerateSplitMeasures.ToString() },
                { nameof(PowerUnit), PowerUnit.ToString() },
            };
        }
    }
}
