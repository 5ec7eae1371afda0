/*
 * Wraps a TestInfoView in a vertically filling scroll view and keeps a reference so callers can
 * reach the inner view.
 */
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestInfoViewContainer : ScrollView
    {
        public TestInfoView InfoView { get; private set; }

        public TestInfoViewContainer(TestInfoView testInfoView)
        {
            InfoView = testInfoView;

            VerticalOptions = LayoutOptions.FillAndExpand;

            Content = testInfoView;
        }
    }
}
