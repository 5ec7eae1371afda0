/*
 * Settings section with one switch that turns analytics data collection on or off. Each change is
 * saved to preference storage and passed to the tracker.
 */
using System.Collections.Generic;
using FipMobile.Files.UserPrefs;
using Ralsanex.Fip.Models.Analytics;
using Ralsanex.Fip.Models.UserPreferences;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.ViewModels.ApplicationMenu.ApplicationSettings
{
    public class AnalyticsSectionViewModel : FactoryRestorableUserPreferencesSectionViewModel
    {
        /// <summary>
        /// The value the switch returns to on factory restore.
        /// </summary>
        public const bool EnableAnalyticsDataCollection_DefaultFactory = true;
        readonly IUserPreferencesStorage _userPreferencesStorage;
        public AnalyticsSectionViewModel(UserPreferencesModel userPreferencesModel, IAnalyticsTracker analyticsTracker, IUserPreferencesStorage userPreferencesStorage) : base(userPreferencesModel)
        {
            _userPreferencesStorage = userPreferencesStorage;

            Name = Resources.AnalyticDataCollection.ToUpper();
            Fields = new List<UserPreferencesFieldViewModel>(){CreateAnalyticsField(userPreferencesModel, analyticsTracker)};
        }

        UserPreferencesFieldViewModel<bool> CreateAnalyticsField(UserPreferencesModel userPreferencesModel, IAnalyticsTracker analyticsTracker)
        {
            var analyticsField = new UserPreferencesFieldViewModel<bool>(EnableAnalyticsDataCollection_DefaultFactory);
            analyticsField.Text = Resources.General_AnalyticsDataCollection;
            analyticsField.TextColor = Color.Black;
            analyticsField.Type = UserPreferencesFieldType.Switch;
            // Runs on any property change, not only Value, and writes the current Value to storage
            // and, when a tracker was given, to the tracker. It is attached before the stored
            // preference is assigned below, so if that assignment raises PropertyChanged the value
            // is written straight back.
            analyticsField.PropertyChanged += (sender, eventArgs) =>
            {
                _userPreferencesStorage.ChangeAnalytics(analyticsField.Value);
                analyticsTracker?.UpdateAnalyticsState(analyticsField.Value);
            };
            analyticsField.Value = userPreferencesModel.Analytics;
            return analyticsField;
        }
    }
}
