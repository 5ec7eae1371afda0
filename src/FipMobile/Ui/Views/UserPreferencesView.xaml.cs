/*
 * Builds a settings-style table from a preferences view model, with one TableSection per section
 * view model, in order. Uneven rows let each cell take the height its own layout needs.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FipMobile.Files.UserPrefs;
using FipMobile.ViewModels;

namespace FipMobile.Ui.Views
{
    public class UserPreferencesView : TableView
    {
        public UserPreferencesView(UserPreferencesViewModel userPreferencesViewModel)
        {
            HasUnevenRows = true;
            Intent = TableIntent.Settings;
            Root = new TableRoot();

            // This must run before Sections is read, because the loop below relies on it to fill
            // the sections.
            userPreferencesViewModel.CreateSections();

            foreach (UserPreferencesSectionViewModel userPreferencesSectionViewModel in userPreferencesViewModel.Sections)
            {
                Root.Add(new UserPreferencesSection(userPreferencesSectionViewModel, userPreferencesViewModel.IsSmallScreenWidth).GetTableSection());
            }
        }
    }
}
