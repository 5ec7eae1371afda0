/*
 * Settings section with a picker for the preferred share file format. Index 0 means always ask and
 * stores an empty string. The other indices follow ShareComponent.AvailableSharingFilesFormats,
 * showing its labels and storing its identifiers. The stored value is what
 * ShareComponent.GetDesiredFileFormat reads before deciding whether to ask.
 */
using System.Collections.Generic;
using FipMobile.Files.UserPrefs;
using FipMobile.Sharing;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class SharingSectionViewModel : FactoryRestorableUserPreferencesSectionViewModel
    {
        readonly IUserPreferencesStorage _userPreferencesStorage;
        public SharingSectionViewModel(UserPreferencesModel userPreferencesModel, IUserPreferencesStorage userPreferencesStorage) : base(userPreferencesModel)
        {
            _userPreferencesStorage = userPreferencesStorage;

            Name = Resources.General_Sharing.ToUpper();
            Fields = new List<UserPreferencesFieldViewModel>(){CreatePreferredShareFileFormatField(userPreferencesModel)};
        }

        UserPreferencesFieldViewModel<int> CreatePreferredShareFileFormatField(UserPreferencesModel userPreferencesModel)
        {
            var sharingFileFormatField = new UserPreferencesFieldViewModel<int>(0);
            sharingFileFormatField.Text = Resources.General_PreferredFileFormat;
            sharingFileFormatField.TextColor = Color.Black;
            sharingFileFormatField.Type = UserPreferencesFieldType.Picker;
            var possibleFilesFormats = ShareComponent.AvailableSharingFilesFormats;

            // Compared with each identifier; no match, including a null or empty preference,
            // leaves index 0.
            var currentFilePath = userPreferencesModel.PreferredSharingFileFormat ?? string.Empty;
            var possiblePreferedFileFormat = new List<string>();
            possiblePreferedFileFormat.Insert(0, Resources.General_AlwaysAskDefault);
            var i = 1;
            // Example: with dictionary labels in the order cmax2, PNG, full-MF PNG and a stored
            // PNG identifier, the list becomes ask, cmax2, PNG, full-MF, and the index becomes 2.
            foreach (var formatItem in possibleFilesFormats)
            {
                possiblePreferedFileFormat.Add(formatItem.Key);
                if (formatItem.Value == currentFilePath)
                    sharingFileFormatField.Value = i;
                i++;
            }
            sharingFileFormatField.Data = possiblePreferedFileFormat;
            sharingFileFormatField.PropertyChanged += (sender, eventArgs) =>
            {
                var pickerViewModel = sender as UserPreferencesFieldViewModel<int>;
                int currentIndex = pickerViewModel.Value;
                string prefFileFormat = string.Empty;
                // Index n maps back through the same label list to its identifier; index 0 stores
                // the empty string.
                if (currentIndex > 0)
                {
                    var currentKey = possiblePreferedFileFormat[currentIndex];
                    prefFileFormat = possibleFilesFormats[currentKey];
                }
                _userPreferencesStorage.ChangePreferredFileFormat(prefFileFormat);
                var updatedKey = Resources.General_AlwaysAskDefault;
                switch (prefFileFormat)
                {
                    case Ralsanex.Fip.Models.Monitoring.Port.PortPictureSharingFileFormat.CMax2FileFormat:
                        updatedKey = ".cmax2";
                        break;
                    case Ralsanex.Fip.Models.Monitoring.Port.PortPictureSharingFileFormat.PngFileFormat:
                    case Ralsanex.Fip.Models.Monitoring.Port.PortPictureSharingFileFormat.FullMfPngFileFormat:
                        updatedKey = ".png";
                        break;
                    default:
                        break;
                }
            };

            return sharingFileFormatField;
        }

        /// <summary>
        /// After the base resets the picker to index 0, the model preference is cleared to null,
        /// which GetDesiredFileFormat treats as always ask.
        /// </summary>
        public override void RestoreToFactorySettings()
        {
            base.RestoreToFactorySettings();
            Model.PreferredSharingFileFormat = null;
        }
    }
}
