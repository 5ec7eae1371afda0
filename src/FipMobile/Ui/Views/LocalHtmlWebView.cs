/*
 * Loads a content path relative to the device base URL. On iOS it is placed in a full-size
 * borderless iframe inside an HTML source that uses that base URL; on other platforms the two are
 * joined into a direct URL.
 */
using FipMobile.Utilities;
using Xamarin.Forms;

namespace FipMobile.Ui.Views
{
    public class LocalHtmlWebView : WebView
    {
        public void SetSource(string content)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Source = new HtmlWebViewSource { BaseUrl = DeviceInfo.BaseUrl(), Html = "<iframe id=\"1\" src=\"" + content + "\" style=\"border: 0; width: 100%; height: 100%\"></iframe>" };
            }
            else
            {
                // This is plain string joining, so content must fit directly after whatever
                // BaseUrl returns.
                Source = new UrlWebViewSource { Url = DeviceInfo.BaseUrl() + content };
            }
        }
    }
}
