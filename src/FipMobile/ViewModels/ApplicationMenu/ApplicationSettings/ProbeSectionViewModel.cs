/*
 * Settings section titled FIP that shows the probe's estimated remaining battery time as a
 * read-only two-label row.
 */
using System.Collections.Generic;
using FipMobile.Files.UserPrefs;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class ProbeSectionViewModel : FactoryRestorableUserPreferencesSectionViewModel
    {
        public const bool Default_EnableAutoCapture = true;

        public ProbeSectionViewModel(UserPreferencesModel userPreferencesModel) : base(userPreferencesModel)
        {
            Name = "FIP";
            Fields = new List<UserPreferencesFieldViewModel>();
            // A negative remaining-minute count leaves the section with no fields.
            if (userPreferencesModel.ProbeRemainingMinute >= 0)
            {
                Fields.Add(CreateMinuteField(userPreferencesModel));
            }
        }

        UserPreferencesFieldViewModel<bool> CreateMinuteField(UserPreferencesModel userPreferencesModel)
        {
            // Value is never set from the model. The row shows the localized label, with its
            // placeholder filled by an empty string, and the formatted time as SecondText.
            var minuteField = new UserPreferencesFieldViewModel<bool>(false)
            {
                Text = string.Format(FipResources.Get("EstimatedBatteryTimeRemainingFormat"), string.Empty),
                SecondText = FormatMinute(userPreferencesModel.ProbeRemainingMinute),
                TextColor = Color.Black,
                Type = UserPreferencesFieldType.DoubleLabel
            };

            return minuteField;
        }

        string FormatMinute(int minutesTimeSpan)
        {
            // hh shows only the hours component: 95 minutes gives 01:35, while 1500 minutes (one
            // day and one hour) gives 01:00.
            return System.TimeSpan.FromMinutes(minutesTimeSpan).ToString(@"hh\:mm");
        }
    }
}
