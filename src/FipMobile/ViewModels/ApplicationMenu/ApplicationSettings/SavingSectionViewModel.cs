/*
 * Settings section for saving: an autosave picker with four modes and a switch to generate a PDF
 * report on save. The picker index maps onto three stored flags (AutoSave, AutoSaveIfFail,
 * AutoSaveIfPass) so that at most one is true. Each handler writes changes straight to preference
 * storage.
 */
using System.Collections.Generic;
using FipMobile.Files.UserPrefs;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Fip.ViewModels.Models;
using Xamarin.Forms;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class SavingSectionViewModel : FactoryRestorableUserPreferencesSectionViewModel
    {
        public const bool DefaultFactory_AutoGenerateReport = false;
        public const bool DefaultFactory_Geolocation = true;
        /// <summary>
        /// Index 3 is the never-autosave entry in the picker list.
        /// </summary>
        public const int DefaultFactory_AutosavePickerIndex = 3;

        readonly IUserPreferencesStorage _userPreferencesStorage;
        public SavingSectionViewModel(UserPreferencesModel userPreferencesModel, IUserPreferencesStorage userPreferencesStorage, TestsSubject testSubject) : base(userPreferencesModel)
        {
            _userPreferencesStorage = userPreferencesStorage;

            Name = Resources.General_Saving.ToUpper();
            // Fields appear in this order: the autosave picker, then the report switch.
            Fields = new List<UserPreferencesFieldViewModel>(){CreateAutosavePickerField(userPreferencesModel, testSubject), CreatePdfAutoGenerationField(userPreferencesModel)};
        }
        UserPreferencesFieldViewModel<bool> CreatePdfAutoGenerationField(UserPreferencesModel userPreferencesModel)
        {
            var pdfAutoGenerationField = new UserPreferencesFieldViewModel<bool>(DefaultFactory_AutoGenerateReport);
            pdfAutoGenerationField.Text = Resources.GenerateReportOnSave;
            pdfAutoGenerationField.TextColor = Color.Black;
            pdfAutoGenerationField.Type = UserPreferencesFieldType.Switch;
            // Attached before Value is set from the model, so if that assignment raises
            // PropertyChanged the same value is written back to storage.
            pdfAutoGenerationField.PropertyChanged += (sender, eventArgs) =>
            {
                _userPreferencesStorage.ChangeAutoCreatePdf(pdfAutoGenerationField.Value);
            };
            pdfAutoGenerationField.Value = userPreferencesModel.AutoCreatePdf;
            return pdfAutoGenerationField;
        }

        UserPreferencesFieldViewModel<int> CreateAutosavePickerField(UserPreferencesModel userPreferencesModel, TestsSubject testSubject)
        {
            var autoSaveField = new UserPreferencesFieldViewModel<int>(DefaultFactory_AutosavePickerIndex);
            autoSaveField.Text = Resources.General_Autosave;
            autoSaveField.TextColor = Color.Black;
            autoSaveField.Type = UserPreferencesFieldType.Picker;
            // The index order must match the switch below: 0 always, 1 on fail, 2 on pass, 3
            // never.
            autoSaveField.Data = new List<string>(){Resources.AlwaysAutosave, Resources.General_AutosaveIfResultIsFAIL, Resources.General_AutosaveIfResultIsPASS, Resources.NeverAutosave};
            // During a test flow the picker is disabled, fixed at index 0 and marked as not
            // resettable.
            if (testSubject.CurrentModification is Ralsanex.Fip.Models.Tests.TestFlowTest)
            {
                autoSaveField.IsEnable = false;
                autoSaveField.Value = 0;
                autoSaveField.CanResetValue = false;
            }
            else if (userPreferencesModel.AutoSave == true)
            {
                autoSaveField.Value = 0;
            }
            else if (userPreferencesModel.AutoSaveIfFail == true)
            {
                autoSaveField.Value = 1;
            }
            else if (userPreferencesModel.AutoSaveIfPass == true)
            {
                autoSaveField.Value = 2;
            }
            else
            {
                autoSaveField.Value = 3;
            }
            // Attached after the initial Value is set, so setting up the field writes nothing to
            // storage. Each case writes all three flags, so moving from 0 to 2 clears AutoSave and
            // sets only AutoSaveIfPass.
            autoSaveField.PropertyChanged += (sender, eventArgs) =>
            {
                var pickerViewModel = sender as UserPreferencesFieldViewModel<int>;
                var secondaryText = "";
                switch (pickerViewModel.Value)
                {
                    case 0:
                        _userPreferencesStorage.ChangeAutoSave(true);
                        _userPreferencesStorage.ChangeAutoSaveIfFail(false);
                        _userPreferencesStorage.ChangeAutoSaveIfPass(false);
                        secondaryText = "ON";
                        break;
                    case 1:
                        _userPreferencesStorage.ChangeAutoSave(false);
                        _userPreferencesStorage.ChangeAutoSaveIfFail(true);
                        _userPreferencesStorage.ChangeAutoSaveIfPass(false);
                        secondaryText = "FAIL";
                        break;
                    case 2:
                        _userPreferencesStorage.ChangeAutoSave(false);
                        _userPreferencesStorage.ChangeAutoSaveIfFail(false);
                        _userPreferencesStorage.ChangeAutoSaveIfPass(true);
                        secondaryText = "PASS";
                        break;
                    case 3:
                        _userPreferencesStorage.ChangeAutoSave(false);
                        _userPreferencesStorage.ChangeAutoSaveIfFail(false);
                        _userPreferencesStorage.ChangeAutoSaveIfPass(false);
                        secondaryText = "OFF";
                        break;
                }
            };

            return autoSaveField;
        }

    }
}
