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
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.ToolbarItems.Any(t => t.Text == item), 30), "no toolbar item " + item);
            var mainPage = _phone.Ui(() => Application.Current.VisiblePage);
            _phone.Ui(() => Application.Current.VisiblePage.ToolbarItems.First(t => t.Text == item).Activate());

            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage.Title == item, 10), item + " does not open");
            if (shown != null)
            {
                Assert.True(_phone.WaitFor(() => Cells(Application.Current.VisiblePage).Contains(shown), 5), shown + " is not on " + item);
            }

            _phone.Ui(() => Android.App.Application.CurrentActivity.OnBackPressed());
            Assert.True(_phone.WaitFor(() => Application.Current.VisiblePage == mainPage, 10), item + " does not close");
        }

        private static string Cells(Page page)
        {
            return string.Join("|", page.LogicalChildren.OfType<TableView>().SelectMany(t => t.Root).SelectMany(s => s).Select(c => c.ToString()))
                + string.Join("|", StartTests.Texts(page));
        }
    }
}
