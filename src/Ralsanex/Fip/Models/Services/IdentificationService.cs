using Ralsanex.Fip.Models.Identifications;

namespace Ralsanex.Fip.Models.Services
{
    public class IdentificationService
    {
        private readonly IAutonaming _autonaming;
        private readonly IIdentificationRepository _identificationRepository;

        public IdentificationService(IAutonaming autonaming, IIdentificationRepository identificationRepository)
        {
            _autonaming = autonaming;
            _identificationRepository = identificationRepository;
        }

        /// <summary>
        /// Used typically post-test, the next test name should be incremented for the next measure.
        /// This will increment the IIdentificationRepository.Identification in the active fields/increments.
        /// </summary>
        public void IncrementStoredIdentification()
        {
            // Increments first, then saves, so the persisted identification already holds the next
            // values.
            _identificationRepository.Identification.IncrementIdentification();
            SaveStoredIdentification();
        }

        /// <summary>
        /// Persist the IIdentificationRepository.Identification and refresh autonaming values
        /// </summary>
        public void SaveStoredIdentification()
        {
            // Persist, then commit, then refresh, so autonaming sees the committed values.
            _identificationRepository.Save();
            _identificationRepository.Identification.CommitChanges();
            _autonaming.Refresh(_identificationRepository.Identification);
        }

        /// <summary>
        /// Used pre-test, the next name is viewable by the user before launching the measure
        /// </summary>
        public string GetNextName()
        {
            // Refreshing here makes the preview follow the current identification, including
            // changes not yet saved.
            _autonaming.Refresh(_identificationRepository.Identification);

            return _autonaming.FilenameWithoutExtension;
        }
    }
}
