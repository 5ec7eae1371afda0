/*
 * A web view that loads the given PDF file path directly as its URL when constructed.
 */
using Xamarin.Forms;
using FipMobile.Utilities;

namespace FipMobile.Ui.Views
{
    public class LocalPdfWebView : WebView
    {
        public LocalPdfWebView(string pdfFilePath)
        {
            Source = new UrlWebViewSource { Url = pdfFilePath };
        }
    }
}
