/*
 * Builds the identification tab: one field view model per field of the current identification,
 * leaving out the autonaming file name field. All of them share one custom identifier synchronizer
 * and mark the identification dirty on edits. The picker lists are filled only after every field
 * has registered, so each list already excludes identifiers held by fields created later.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Resources.Properties.Fip;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public class TabbedIdentificationViewModel : TabbedViewModel
    {
        /// <summary>
        /// Same id as the custom file name field that TabbedAutonamingViewModel switches through
        /// SetActive.
        /// </summary>
        private const int AutonamingFilenameFieldId = 11;

        public List<IdentificationFieldViewModel> Fields { get; private set; }
        public FipIdentification Identification { get; private set; }

        public TabbedIdentificationViewModel(IUserMessageHandler userMessageViewModel, IdentificationProxy identificationProxy)
        {
            Fields = new List<IdentificationFieldViewModel>();

            Identification = identificationProxy.CurrentIdentification;

            var identificationFieldList = Identification.GetAllFields();
            var synchronizer = new IdentificationFieldViewModel.CustomIdentifierSynchronizer();

            Fields.Clear();

            // NOT Autonaming filename
            foreach (var field in identificationFieldList.Where(x => x.Id != AutonamingFilenameFieldId))
            {
                // The increment may be null; Submit then skips deactivating it.
                var increment = Identification.GetIncrement(field);
                var fieldVm = new IdentificationFieldViewModel(field, increment, userMessageViewModel, () => Identification.IsDirty = true, synchronizer);
                Fields.Add(fieldVm);
            }
            synchronizer.RefreshAllRegistredField();
        }

        public static string GetTitle()
        {
            return FipResources.Get("TitleIdentification");
        }
    }
}
