/*
 * Wraps an AutonamingPage in a ModalPage with the close command. The private constructor lets the
 * same page go to the base and be kept. InitializeView runs at once because no tab activation will
 * call it here.
 */
using FipApp.Commands;
using Ralsanex.Catalog.Fip.ViewModels.Identification;

namespace FipMobile.Ui.Pages
{
    class ModalAutonamingPage : ModalPage
    {
        private readonly AutonamingPage _page;

        public ModalAutonamingPage(CloseModalIdentificationCommand command, AutonamingViewModel viewModel) : this(command, new AutonamingPage(viewModel))
        {

        }

        private ModalAutonamingPage(CloseModalIdentificationCommand command, AutonamingPage page) : base(command, page)
        {
            _page = page;
            _page.InitializeView();
        }
    }
}
