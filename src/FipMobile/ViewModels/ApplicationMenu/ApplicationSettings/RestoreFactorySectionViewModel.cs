/*
 * Provides the factory-settings section: a single button that, after a confirmation dialog, asks
 * every registered restorable section to reset. FactoryRestorableUserPreferencesSectionViewModel
 * is the base for those sections; its reset walks its own Fields. Sections must be registered
 * through AddSections before the button is used, or nothing is reset.
 */
using System.Collections.Generic;
using FipMobile.Files.UserPrefs;
using Ralsanex.Fip.Models.UserMessages;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class RestoreFactorySectionViewModel : UserPreferencesSectionViewModel
    {
        readonly IUserMessageHandler _userMessageViewModel;
        readonly List<IRestorableUserPreferencesSectionViewModel> _restorableSections;

        public RestoreFactorySectionViewModel(UserPreferencesModel userPreferencesModel, IUserMessageHandler userMessageViewModel) : base(userPreferencesModel)
        {
            _userMessageViewModel = userMessageViewModel;
            _restorableSections = new List<IRestorableUserPreferencesSectionViewModel>();

            var restoreFactoryField = new UserPreferencesFieldViewModel<bool>(false);
            restoreFactoryField.Text = Resources.General_RestoreDefaultSettings;
            restoreFactoryField.Type = UserPreferencesFieldType.Button;
            // Blue text on iOS, black elsewhere.
            restoreFactoryField.TextColor = Device.RuntimePlatform == Device.iOS ? Color.FromRgb(0, 122, 255) : Color.Black;
            restoreFactoryField.Value = false;
            // Any property change on the button opens the confirmation, whatever its value.
            restoreFactoryField.PropertyChanged += AskRestoreToFactorySettings;

            Fields = new List<UserPreferencesFieldViewModel>();
            Fields.Add(restoreFactoryField);
            Name = Resources.General_FactorySettings.ToUpper();
        }

        void AskRestoreToFactorySettings(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _userMessageViewModel.SetMessage(UserMessageType.ConfirmRestoreToFactorySettings, RestoreToFactorySettingsIfYes);
        }

        void RestoreToFactorySettingsIfYes(MessageType answer)
        {
            // Only a positive answer resets; the reset is queued to run on the main UI thread.
            if (answer.IsPositive() == true)
            {
                Device.BeginInvokeOnMainThread(RestoreToFactorySettings);
            }
        }

        void RestoreToFactorySettings()
        {
            foreach (var section in _restorableSections)
            {
                section.RestoreToFactorySettings();
            }
        }

        /// <summary>
        /// Keeps only sections that implement the restorable interface. Passing the same section
        /// twice registers it twice, so it is reset twice.
        /// </summary>
        public void AddSections(List<UserPreferencesSectionViewModel> sections)
        {
            foreach (var section in sections)
            {
                if (section is IRestorableUserPreferencesSectionViewModel)
                    _restorableSections.Add(section as IRestorableUserPreferencesSectionViewModel);
            }
        }
    }

    public class FactoryRestorableUserPreferencesSectionViewModel : UserPreferencesSectionViewModel, IRestorableUserPreferencesSectionViewModel
    {
        public FactoryRestorableUserPreferencesSectionViewModel(UserPreferencesModel userPreferencesModel) : base(userPreferencesModel)
        {
        }

        /// <summary>
        /// Resets each field to its factory value; derived sections can override this to clear
        /// extra model state after calling it.
        /// </summary>
        public virtual void RestoreToFactorySettings()
        {
            foreach (var field in Fields)
            {
                field.RestoreToFactoryValue();
            }
        }
    }
}
