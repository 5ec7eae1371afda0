/*
 * Modal page showing the PDF at the handler's file path in a web view; the close command receives
 * both the handler and the page.
 */
using FipApp.States;
using FipMobile.Ui.Pages;
using FipMobile.Utilities;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class ReportPage : ModalPage
    {
        public ReportPage(PdfHandler pdfHandler) : this(pdfHandler, CreatePage(pdfHandler.PdfFilePath))
        {
        }

        private ReportPage(PdfHandler pdfHandler, Page page) : base(new CloseReportModalPageCmd(pdfHandler, page), page)
        {
        }

        private static Page CreatePage(string source)
        {
            // The path string becomes the web view's source through Xamarin.Forms' implicit
            // string-to-URL source conversion.
            var page = new ContentPage
            {
                Content = new WebView
                {
                    Source = source
                }
            };

            return page;
        }
    }
}
