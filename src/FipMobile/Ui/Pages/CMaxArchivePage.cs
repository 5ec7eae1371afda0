/*
 * An archive tab for measurements that wraps CMaxArchiveView, which also serves as the list for
 * multiselect editing. On appearing, it enters the view model and then the view, and sets the
 * binding context. On disappearing, it closes the view model, makes the view leave and clears the
 * binding context.
 */
using System.Threading.Tasks;
using FipMobile.Ui.Controls.MultiselectView;
using FipMobile.Ui.Views;
using FipMobile.ViewModels.Archive;
using Ralsanex.Fip.Resources.Properties.Fip;
using Xamarin.Forms;

namespace FipMobile.Ui.Pages
{
    class CMaxArchivePage : ContentPage, IMultiselectListViewEditingPage
    {
        private readonly CMaxArchiveView _archiveView;
        private readonly CMaxArchiveViewModel _viewModel;

        public MultiselectListView ListView => _archiveView;

        public CMaxArchivePage(CMaxArchiveViewModel viewModel)
        {
            _viewModel = viewModel;
            _archiveView = new CMaxArchiveView(viewModel);
            Padding = new Thickness(0, 0, 0, 0);
            Title = FipResources.Get("ArchiveMeasurements");
            IconImageSource = "archiveTabCmax.png";
            Content = _archiveView;
        }

        protected override void OnAppearing()
        {
            _viewModel.Enter();
            _archiveView.Enter();
            BindingContext = _viewModel;
        }

        protected override void OnDisappearing()
        {
            _viewModel.Close();
            _archiveView.Leave();
            BindingContext = null;
        }

        public Task OpenFile(string filePath)
        {
            // OpenMesure runs on a thread-pool task, off the calling thread.
            return Task.Run(() => _viewModel.OpenMesure(filePath));
        }
    }
}
