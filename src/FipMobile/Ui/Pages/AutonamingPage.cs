/*
 * A tab page for autonaming that builds its view lazily. The constructor only sets the safe area,
 * title and icon. InitializeView, run on tab activation or directly by ModalAutonamingPage, enters
 * the view model and then creates a new AutonamingView. Deactivation makes the view and then the
 * view model leave, so it needs a prior InitializeView.
 */
using FipMobile.Ui.Views;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.ViewModels.ViewModels.Identifications;
using Xamarin.Forms;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace FipMobile.Ui.Pages
{
    class AutonamingPage : ContentPage, IEmbededTabbedIdentificationPage
    {
        private readonly AutonamingViewModel _viewModel;
        private AutonamingView _autonamingView;

        public AutonamingPage(AutonamingViewModel viewModel)
        {
            _viewModel = viewModel;
            Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            Padding = new Thickness(0, 0, 0, 0);
            // The title depends on whether the view model supports advanced edition.
            Title = _viewModel.SupportAdvancedEdition ? Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleAutonaming : Ralsanex.Fip.Resources.Properties.Fip.Resources.TitleNaming;
            IconImageSource = "autonaming.png";
        }

        public void InitializeView()
        {
            _viewModel.Enter();

            // A new view is created on every activation rather than reused.
            Content = _autonamingView = new AutonamingView(_viewModel);
        }

        public TabbedViewModel TabbedViewModel => _viewModel;

        public void DidBecomeActiveInTabbedPage()
        {
            InitializeView();
        }

        public void DidBecomeDisabledInTabbedPage()
        {
            _autonamingView.Leave();
            _viewModel.Leave();
        }
    }
}
