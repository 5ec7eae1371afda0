/*
 * A tab page for increments. Each activation enters the view model and then builds a new
 * IncrementView. Deactivation makes the view and then the view model leave, so it needs a prior
 * activation, because _incrementView is null until then.
 */
using FipMobile.Ui.Views;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace FipMobile.Ui.Pages
{
    class IncrementPage : ContentPage, IEmbededTabbedIdentificationPage
    {
        private readonly IncrementsViewModel _viewModel;
        private IncrementView _incrementView;

        public IncrementPage(IncrementsViewModel viewModel)
        {
            _viewModel = viewModel;
            Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Padding = new Thickness(0, 0, 0, 0);
            // The title comes from the optical resources, not the general ones used by other
            // pages.
            Title = Ralsanex.Fip.Resources.Properties.Optical.Resources.AutoNamingIncrementEditDialogName;
            IconImageSource = "increment.png";
        }

        public TabbedViewModel TabbedViewModel => _viewModel;

        public void DidBecomeActiveInTabbedPage()
        {
            _viewModel.Enter();
            Content = _incrementView = new IncrementView(_viewModel);
        }

        public void DidBecomeDisabledInTabbedPage()
        {
            _incrementView.Leave();
            _viewModel.Leave();
        }
    }
}
