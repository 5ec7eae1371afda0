namespace Ralsanex.Fip.Models.Identifications
{
    /// <summary>
    /// Keeps the stored identification.
    /// </summary>
    public interface IIdentificationRepository
    {
        FipIdentification Identification { get; }

        /// <summary>
        /// Save takes no argument, so edits must be made on the Identification instance before
        /// calling it.
        /// </summary>
        void Save();
    }
}
