/*
 * Turns test-configuration enum values and a cladding diameter into the fixed English labels shown
 * to users. Each enum method is a switch whose default case catches any value it does not list.
 * Values that are added later or cast from numbers therefore never throw. They read as "None",
 * except for fiber type, which reads as "Not defined".
 */
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Tests;

namespace Ralsanex.Fip.Extensions
{
    /// <summary>
    /// Display names of the test configuration settings.
    /// </summary>
    public static class TestConfigStringExtensions
    {
        public static string AsString(this Tip tip)
        {
            switch (tip)
            {
                case Tip.Male: return "Male";
                case Tip.Flat: return "Flat";
                case Tip.PC1550: return "PC 1550";
                case Tip.PC1250: return "PC 1250";
                case Tip.HighDensity: return "High density";
                case Tip.MultiMode: return "Multimode";
                default: return "None";
            }
        }

        /// <summary>
        /// Any fiber type other than the three listed, including an unset one, gives "Not defined"
        /// rather than "None".
        /// </summary>
        public static string AsString(this FiberType fiberType)
        {
            switch (fiberType)
            {
                case FiberType.SingleMode: return "Single mode";
                case FiberType.MultiMode: return "Multimode";
                case FiberType.PM: return "Polarization maintaining";
                default: return "Not defined";
            }
        }

        public static string AsString(this PolishingType polishingType)
        {
            switch (polishingType)
            {
                case PolishingType.Pc: return "PC";
                case PolishingType.APC: return "APC";
                case PolishingType.Zero: return "Zero";
                default: return "None";
            }
        }

        public static string AsString(this AnalysisSensitivityMode mode)
        {
            switch (mode)
            {
                // Only the normal mode's label adds the "(recommended)" hint. A caller that
                // compares or parses these labels must allow for it.
                case AnalysisSensitivityMode.Normal: return "Normal (recommended)";
                case AnalysisSensitivityMode.Enhanced: return "Enhanced";
                default: return "None";
            }
        }

        public static string AsFipThrestholdStandardString(this FipThresholdStandard standard)
        {
            switch (standard)
            {
                case FipThresholdStandard.Iec: return "IEC";
                case FipThresholdStandard.Corning: return "Corning";
                default: return "None";
            }
        }

        /// <summary>
        /// Short name of the connector subtype (as shown in pickers and reports).
        /// </summary>
        public static string AsAbbreviatedString(this ConnectorSubType connectorSubType)
        {
            // A subtype with no case here gets the same "None" label as an unset one, so this
            // label cannot tell the two apart.
            switch (connectorSubType)
            {
                case ConnectorSubType.MPO: return "MPO";
                case ConnectorSubType.MTP: return "MTP";
                case ConnectorSubType.UX: return "UX";
                case ConnectorSubType.Mdc: return "MDC";
                default: return "None";
            }
        }

        /// <summary>
        /// Cladding diameter in micrometers, as text.
        /// </summary>
        public static string AsCladdingString(this int claddingDiameter)
        {
            // The number is written with the default integer format and is not checked. For
            // example, 125 gives "125 µm" and -5 gives "-5 µm".
            return string.Format("{0} µm", claddingDiameter);
        }
    }
}
