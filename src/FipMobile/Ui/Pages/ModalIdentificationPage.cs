/*
 * Wraps a new IdentificationPage, with its analytics tracker, in a ModalPage that uses the given
 * close command.
 */
using FipApp.Commands;
using Ralsanex.Catalog.Fip.ViewModels.Identification;
using Ralsanex.Fip.Models.Analytics;

namespace FipMobile.Ui.Pages
{
    class ModalIdentificationPage : ModalPage
    {
        public ModalIdentificationPage(CloseModalIdentificationCommand command, IdentificationViewModel viewModel, IAnalyticsTracker analyticsTracker) : base(command, new IdentificationPage(viewModel, analyticsTracker))
        {
        }
    }
}
