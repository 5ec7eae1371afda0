/*
 * Holds the display name of each identification field, set once in the static constructor and
 * fixed afterwards because every member is static readonly. IdentificationField uses these strings
 * as the Name of its default entries and compares CustomIdentifier against FieldNone in IsNone.
 */
using Ralsanex.Fip.Resources.Properties.Optical;

namespace Ralsanex.Fip.Models.Identifications
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public static class FipIdentificationNames
    {
        /// <summary>
        /// IdentificationField reads these when it fills its default table, so that table holds the
        /// strings resolved at this class's initialization.
        /// </summary>
        public static readonly string JobId;
        public static readonly string Company;
        public static readonly string Customer;
        public static readonly string OperatorA;
        public static readonly string OperatorB;
        public static readonly string Comments;
        public static readonly string CableId;
        public static readonly string FiberId;
        public static readonly string LocationA;
        public static readonly string LocationB;
        public static readonly string LocationDirection;
        public static readonly string ConnectorId;
        public static readonly string Frame;
        public static readonly string PlatformSerialNumber;
        public static readonly string ProbeSerialNumber;
        public static readonly string ProbeModel;
        public static readonly string InspectionDate;
        public static readonly string AnalysisDate;
        public static readonly string AnalysisSoftwareVersion;
        public static readonly string ProbeFirmwareVersion;
        public static readonly string CustomFileName;
        public static readonly string Geolocation;
        public static readonly string FieldNone;
        public static readonly string PowerMeterModel;
        public static readonly string PowerMeterSerialNumber;

        /// <summary>
        /// Some names come from OpticalResources.Get by key, others from members of the Resources
        /// class; CableId, FiberId, LocationA, LocationB and ConnectorId read the members ending in
        /// _Invariant.
        /// </summary>
        static FipIdentificationNames()
        {
            JobId = OpticalResources.Get("AutoNamingJobID");
            Company = OpticalResources.Get("AutoNamingCompany");
            Customer = OpticalResources.Get("AutoNamingCustomer");
            OperatorA = OpticalResources.Get("AutoNamingOperatorA");
            OperatorB = OpticalResources.Get("AutoNamingOperatorB");
            Comments = OpticalResources.Get("AutoNamingComment");
            CableId = Resources.AutoNamingCableID_Invariant;
            FiberId = Resources.AutoNamingFiberID_Invariant;
            LocationA = Resources.AutoNamingLocationA_Invariant;
            LocationB = Resources.AutoNamingLocationB_Invariant;
            LocationDirection = OpticalResources.Get("AutoNamingDirection");
            ConnectorId = Resources.AutoNamingConnectorId_Invariant;
            Frame = Resources.AutoNamingFrame;
            PlatformSerialNumber = Resources.AutoNamingHostSerialNumber;
            ProbeSerialNumber = Resources.AutoNamingFipSerialNumber;
            ProbeModel = Resources.AutoNamingFipModel;
            InspectionDate = Resources.AutoNamingInspectionDate;
            AnalysisDate = Resources.AutoNamingAnalysisDate;
            AnalysisSoftwareVersion = Resources.AutoNamingAnalysisSoftwareVersion;
            ProbeFirmwareVersion = Resources.AutoNamingFirmwareVersion;
            CustomFileName = OpticalResources.Get("AutoNamingCustom");
            Geolocation = OpticalResources.Get("Geolocation");
            // A field whose CustomIdentifier equals this string counts as none, so IsNone and
            // IsNoneOrEmpty return true for it whatever its Value.
            FieldNone = Resources.AutoNamingNone;
            PowerMeterSerialNumber = Resources.AutoNamingPowerMeterSerialNumber;
            PowerMeterModel = Resources.AutoNamingPowerMeterModel;

        }
    }
}
