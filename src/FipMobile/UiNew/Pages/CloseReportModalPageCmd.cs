/*
 * Close command for the report modal: it closes the page through the base command, then invokes
 * the PDF handler's close callback when one is set.
 */
using FipMobile.Commands;
using FipMobile.Utilities;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    class CloseReportModalPageCmd : SimpleCloseCmd
    {
        private readonly PdfHandler _pdfHandler;

        public CloseReportModalPageCmd(PdfHandler pdfHandler, Page page) : base(page)
        {
            _pdfHandler = pdfHandler;
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);

            // Runs after the base close; a null callback is skipped.
            if (_pdfHandler.OnCloseAction != null) _pdfHandler.OnCloseAction();
        }
    }
}
