namespace Ralsanex.Fip.Models.Identifications
{
    /// <summary>
    /// An identification field: its id, value, order and how it takes part in the automatic naming.
    /// </summary>
    public interface IIdentificationField
    {
        int Id { get; }

        string Value { get; }

        int Order { get; }

        /// <summary>
        /// -1 means the field is not in the file name. IdentificationField sets it whenever
        /// IncludeInFilename becomes false.
        /// </summary>
        int OrderInAutonaming { get; }

        string CustomIdentifier { get; set; }

        bool IncludeInFilename { get; set; }

        bool IncrementActive { get; set; }
    }
}
