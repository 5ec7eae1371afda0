namespace Ralsanex.Fip.Models.Identifications
{
    /// <summary>
    /// Values are used as int field ids throughout and as keys in the default table. Renumbering
    /// changes which field a stored id means.
    /// </summary>
    public enum IdentificationEnum
    {
        JobId = 0,
        Company = 1,
        Customer = 2,
        OperatorA = 3,
        OperatorB = 4,
        Comment = 5,
        CableId = 6,
        FiberId = 7,
        LocationA = 8,
        LocationB = 9,
        Direction = 10,
        CustomFileName = 11,
        Frame = 12,
        ConnectorId = 13,
        FipModel = 14,
        FipSerialNumber = 15,
        InspectionDate = 16,
        AnalysisDate = 17,
        Geolocation = 18,
        AnalysisSoftwareVersion = 19,
        FipFirmwareversion = 20,
        PowerMeterModel = 21,
        PowerMeterSerialNumber = 22,
        HostSerialNumber = 23,
        ConnectorType = 24,
        // The fields a civic address may go to: the identification's custom fields, which the user names
        // (IdentificationViewModel offers their custom identifiers and fills the one chosen).
        Address1 = CableId,
        /// <summary>
        /// Aliases share their value with the original member, so Address2 and FiberId are one
        /// field. ToString on a shared value may return either name.
        /// </summary>
        Address2 = FiberId,
        ZipCode = LocationA,
        City = LocationB,
        Ground = ConnectorId,
        Comments = Comment,
        Custom = CustomFileName,
        /// <summary>
        /// Custom and CustomID both resolve to CustomFileName.
        /// </summary>
        CustomID = CustomFileName
    }
}
