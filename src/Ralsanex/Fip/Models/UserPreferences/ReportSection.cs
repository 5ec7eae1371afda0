/*
 * Flags enum with one bit per report section, so any subset fits in a single int.
 */
using System;

namespace Ralsanex.Fip.Models.UserPreferences
{
    [Flags]
    public enum ReportSection
    {
        GeneralInformation = 1 << 0,
        Locations = 1 << 1,
        Identifiers = 1 << 2,
        Results = 1 << 3,
        OpmResults = 1 << 4,
        Graphic = 1 << 5,
        TestParameters = 1 << 6,
        /// <summary>
        /// All sets all seven bits: 1 + 2 + 4 + 8 + 16 + 32 + 64 = 127.
        /// </summary>
        All = GeneralInformation | Locations | Identifiers | Results | OpmResults | Graphic | TestParameters,
        None = 0,
        General = GeneralInformation,
        GeneralInfo = GeneralInformation,
        Location = Locations,
        Parameters = TestParameters,
        Graphics = Graphic,
        CoreImage = Graphic,
        /// <summary>
        /// Zones1 aliases Results (8), and Zones2 and PmResults alias OpmResults (16). This means
        /// these names cannot be distinguished from the sections they alias.
        /// </summary>
        Zones1 = Results,
        Zones2 = OpmResults,
        PmResults = OpmResults
    }
}
