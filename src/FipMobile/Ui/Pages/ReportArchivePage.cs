/*
 * An archive tab for reports that wraps ReportArchiveView, which also serves as the multiselect
 * editing list. On appearing and disappearing only the view enters or leaves. The view model is
 * neither entered nor closed here, and the binding context is never set.
 */
using FipMobile.Ui.Controls.MultiselectView;
using FipMobile.Ui.Views;
using FipMobile.ViewModels.Archive;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    class ReportArchivePage : ContentPage, IMultiselectListViewEditingPage
    {
        private readonly ReportArchiveView _reportArchiveView;
        private readonly ReportArchiveViewModel _viewModel;

        public MultiselectListView ListView => _reportArchiveView;

        public ReportArchivePage(ReportArchiveViewModel viewModel)
        {
            _viewModel = viewModel;
            _reportArchiveView = new ReportArchiveView(viewModel);

            Padding = new Thickness(0, 0, 0, 0);
            IconImageSource = "archiveTabReport.png";
            Title = FipResources.Get("ArchiveReports");

            Content = _reportArchiveView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _reportArchiveView.Enter();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _reportArchiveView.Leave();
        }
    }
}
