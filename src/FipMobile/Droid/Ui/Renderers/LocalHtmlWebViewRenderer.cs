/*
 * Lets the Forms WebView on Android be pinch-zoomed without on-screen zoom buttons. It also sends
 * each link the page navigates to out of the app: every URL is handed to the system as a view
 * intent, and the WebView itself never loads it.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid.Ui.Renderers
{
    // Allows zooming web view on Android - HTML
    public class LocalHtmlWebViewRenderer : WebViewRenderer
    {
        public LocalHtmlWebViewRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> eventArgs)
        {
            base.OnElementChanged(eventArgs);

            if (Control != null)
            {
                if (((Android.Webkit.WebView)Control) != null)
                {
                    ((Android.Webkit.WebView)Control).Settings.BuiltInZoomControls = true;
                    ((Android.Webkit.WebView)Control).Settings.DisplayZoomControls = false;
                    
                    // Installed on every element change that finds a native control.
                    Control.SetWebViewClient(new MyWebViewClient());
                }
            }
        }

        private class MyWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                base.ShouldOverrideUrlLoading(view, request);
                LoadUrl(view, request.Url);
                // Returning true tells the WebView not to load the URL itself.
                return true;
            }

            void LoadUrl(WebView view, Android.Net.Uri url)
            {
                var intent = new Intent(Intent.ActionView, url);
                // If no app can handle the URL, the exception is swallowed and the tap does
                // nothing.
                try
                {
                    view.Context.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                }
            }
        }
    }
}
