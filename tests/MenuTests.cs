/*
 * Checks the menu pages reached from the main page's toolbar, and how the settings page connects
 * to Android shared preferences. A page counts as open when the visible page has the item's title,
 * and as closed when the visible page is again the one saved before opening. Settings are changed
 * with SetValueFromRenderer, the way a renderer would, and then read back from the preferences
 * file named after the package.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace FipMobile.Tests
{
    /// <summary>
    /// The application menu: settings (J19), help (J20), support (J21) and about (J22) open from the toolbar and close with back.
    /// </summary>
    [Collection("phone")]
    public class MenuTests
    {
        private readonly Phone _phone;

        public MenuTests(Phone phone)
        {
            _phone = phone;
        }

        [Theory]
        [InlineData("Application settings", "Autosave")]
        [InlineData("Help", "User guide")]
        [InlineData("Support", null)]
        [InlineData("About", "End-user license agreement")]
        public void EachToolbarItemOpensItsPageAndBackCloses(string item, string shown)
        {
            _phone.PassDisclosure();
            // Waits for the item instead of assuming it exists right after the disclosure.
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.ToolbarItems.Any(t => t.Text == item), 30), "no toolbar item " + item);
            var mainPage = _phone.Ui(() => Application.Current.VisiblePage);
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == item).Activate());

            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.Title == item, 10), item + " does not open");
            // Support passes null, so only its opening and closing are checked.
            if (shown != null)
            {
                Assert.True(_phone.WaitFor(() => Cells(Application.Current.VisiblePage).Contains(shown), 5), shown + " is not on " + item);
            }

            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage == mainPage, 10), item + " does not close");
        }

        /// <summary>
        /// Settings changed on the settings page are kept in the phone's preferences (J19); Restore default settings,
        /// once confirmed, gives them their factory values back on the page and in the preferences.
        /// </summary>
        [Fact]
        public void SettingsChangedOnThePageAreKeptUntilRestored()
        {
            _phone.ToDisconnectedView();
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == "Application settings").Activate());
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.Title == "Application settings", 10), "the settings do not open");
            // Read directly so the test sees what the page wrote, not what the page shows.
            var preferences = _phone.Ui(() => Android.App.Application.Context.GetSharedPreferences(Android.App.Application.Context.PackageName, Android.Content.FileCreationMode.Private));

            _phone.Ui(() => Control<Picker>("Autosave").SetValueFromRenderer(Picker.SelectedIndexProperty, 0));
            _phone.Ui(() => Control<Switch>("Generate a report on save").SetValueFromRenderer(Switch.IsToggledProperty, true));
            // GetBoolean defaults to false here, so a missing key also fails the check.
            Assert.True(preferences.GetBoolean("AutoSave", false) && preferences.GetBoolean("AutoCreateReport", false), "the settings are not kept");

            _phone.Ui(() => Control<Switch>("Restore default settings").SetValueFromRenderer(Switch.IsToggledProperty, true));
            Assert.True(_phone.WaitFor(() => Page.PendingAlerts.Any(a => a.Choices.Contains("Yes")), 10), "no question before restoring");
            _phone.Ui(() => Page.PendingAlerts.First().Answer("Yes"));
            Assert.True(_phone.WaitFor(() => (string)Control<Picker>("Autosave").SelectedItem == "Never" && !Control<Switch>("Generate a report on save").IsToggled, 10), "the page keeps the changed settings");
            // The defaults are true here, so both keys must be present and false for this to pass.
            Assert.False(preferences.GetBoolean("AutoSave", true) || preferences.GetBoolean("AutoCreateReport", true), "the preferences keep the changed settings");
            _phone.ToDisconnectedView();
        }

        /// <summary>
        /// The switch or picker of the settings page's row named by the label.
        /// </summary>
        private static T Control<T>(string label) where T : View
        {
            // Every label with the text is taken, then its parent's children are searched. The
            // first child of type T is returned, and First throws if there is none.
            return ModalPageTests.Elements(Application.Current.VisiblePage).OfType<Label>().Where(l => l.Text == label)
                .SelectMany(l => l.Parent.LogicalChildren).OfType<T>().First();
        }

        private static string Cells(Page page)
        {
            // The string forms of the table cells and the page's texts are joined with "|". The
            // two joined parts are placed end to end with no separator between them.
            return string.Join("|", page.LogicalChildren.OfType<TableView>().SelectMany(t => t.Root).SelectMany(s => s).Select(c => c.ToString()))
                + string.Join("|", StartTests.Texts(page));
        }
    }
}
