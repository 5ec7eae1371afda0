/*
 * Represents the upcoming capture: it starts with a working measure and the NoResult flag. Its
 * save path comes from the autonaming service applied to the proxy's next identification. Both
 * ApplyNewTestInfo and Initialize refresh that path, so the file name follows the latest device
 * info.
 */
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Measures;
using Ralsanex.Fip.Models.Services;
using Ralsanex.Fip.Models.UserPreferences;

namespace Ralsanex.Fip.Models.Tests
{
    public class NextFipTest : FipTest
    {
        private readonly IAutonaming _autonaming;
        private readonly IFileService _fileService;
        private readonly IdentificationProxy _identificationProxy;

        public NextFipTest(IAutonaming autonaming, IWorkingMeasure workingMeasure, IFileService fileService, IdentificationProxy identificationProxy) : base(workingMeasure, FipTestState.NoResult)
        {
            _autonaming = autonaming;
            _fileService = fileService;
            _identificationProxy = identificationProxy;
        }

        public override void ApplyNewTestInfo()
        {
            base.ApplyNewTestInfo();

            // Runs even when the base returned early for a saved or redo test.
            RefreshSaveFilePath();
        }

        public override void Initialize(NewTestInfo newTestInfo, UserPreferencesModel userPreferences)
        {
            // base.Initialize already dispatches to the ApplyNewTestInfo override, so the path is
            // refreshed twice during Initialize.
            base.Initialize(newTestInfo, userPreferences);

            RefreshSaveFilePath();
        }

        private void RefreshSaveFilePath()
        {
            var filename = _autonaming.GetFileName(_identificationProxy.NextIdentification);
            // Once a path exists, only the file name is replaced and the folder is kept.
            if (!string.IsNullOrEmpty(SaveFilePath))
            {
                ChangeTestName(filename);
                return;
            }

            // The first time, the path is built from the default folder in the preferences, which
            // Initialize must already have stored.
            var filePath = _fileService.Combine(UserPreferences.DefaultFileFolder, filename);
            ChangeSaveFilePath(filePath);

        }
    }
}
