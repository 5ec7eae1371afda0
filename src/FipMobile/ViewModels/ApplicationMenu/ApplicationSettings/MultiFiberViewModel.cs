/*
 * Exposes the multi-fiber settings section as one picker field tied to the HighResolution
 * preference. The field starts from the model's value, writes each change back through the
 * injected storage, and shows its high-resolution note only when the enhanced choice is active.
 */
using System;
using System.Collections.Generic;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;
using FipMobile.Files.UserPrefs;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class MultiFiberViewModel : FactoryRestorableUserPreferencesSectionViewModel
    {
        public const bool StopOnFirstFail_DefaultFactory = false;
        public const int ImageFortmatPickerIndex_DefaultFactory = 0;
        private readonly IUserPreferencesStorage _userPreferencesStorage;

        public MultiFiberViewModel(UserPreferencesModel userPreferencesModel, IUserPreferencesStorage userPreferencesStorage) : base(userPreferencesModel)
        {
            _userPreferencesStorage = userPreferencesStorage;

            Name = Resources.MultiFiber.ToUpper();

            Fields = new List<UserPreferencesFieldViewModel> {
                CreateImageFormatPickerField(userPreferencesModel)
            };
        }

        UserPreferencesFieldViewModel<int> CreateImageFormatPickerField(UserPreferencesModel userPreferencesModel)
        {
            // Index 0 is the factory default. The list order defines the mapping: 0 is the normal
            // choice and 1 is the enhanced one.
            var imageFormatField = new UserPreferencesFieldViewModel<int>(ImageFortmatPickerIndex_DefaultFactory)
            {
                Text = Resources.PreferredFileContents,
                TextColor = Color.Black,
                NoteText = Resources.NoteHighResolution,
                Type = UserPreferencesFieldType.PickerWithNote,
                Data = new List<string>
                {
                    Resources.NormalRecommended,
                    Resources.Enhanced
                }
            };

            // Only an exact true gives index 1. These values are set before the handler below is
            // attached, so loading them does not write back to storage.
            imageFormatField.Value = userPreferencesModel.HighResolution == true ? 1 : 0;
            imageFormatField.NoteVisible = userPreferencesModel.HighResolution;

            // Runs on any property change of the field, not only Value, so each notification
            // rewrites the stored flag from the current index: index 1 stores true and shows the
            // note, and index 0 stores false and hides it.
            imageFormatField.PropertyChanged += (sender, eventArgs) =>
            {
                var senderField = sender as UserPreferencesFieldViewModel<int>;

                var value = senderField.Value != 0;
                _userPreferencesStorage.ChangeHighResolution(value);
                imageFormatField.NoteVisible = value;
            };

            return imageFormatField;
        }
    }
}
