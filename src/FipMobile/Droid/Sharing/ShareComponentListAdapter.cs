/*
 * List adapter for the share dialog. Each row shows an app's icon and label side by side, taken
 * from the ShareApplicationModel list at the row's position. GetItem returns null and the item id
 * is the position, so callers read the list directly by index.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Ralsanex.Mvvm;
using Device = Ralsanex.Mvvm.RunningDevice;

namespace FipMobile.Droid.Sharing
{
    public class ShareComponentListAdapter : BaseAdapter
    {
        private const int TextAppearanceStyleId = 16974253;

        private readonly List<ShareApplicationModel> _availableSharingApplications;

        public ShareComponentListAdapter(List<ShareApplicationModel> availableSharingApplications)
        {
            _availableSharingApplications = availableSharingApplications;
        }

        public override int Count => _availableSharingApplications.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Builds a fresh horizontal layout of icon and label on every call instead of reusing the
        /// recycled view passed in.
        /// </summary>
        public override View GetView(int position, View view, ViewGroup viewGroup)
        {
            var context = Device.Current.GetAppContext<Context>();

            //image
            var imageView = new ImageView(context);
            imageView.SetImageDrawable(_availableSharingApplications[position].Icon);
            // Padding is in pixels: 50 on the left and right, 25 on the top and bottom.
            imageView.SetPadding(50, 25, 50, 25);

            // text
            var textView = new TextView(context)
            {
                Text = _availableSharingApplications[position].Label
            };
            // Below API 23 only the deprecated overload that takes a context exists; from 23 on,
            // the style id is applied directly.
            if ((int)Build.VERSION.SdkInt < 23)
            {
#pragma warning disable 618
                textView.SetTextAppearance(Xamarin.Forms.Forms.Context, TextAppearanceStyleId);
#pragma warning restore 618
            }
            else
            {
                textView.SetTextAppearance(TextAppearanceStyleId);
            }

            // merge views
            var linearLayout = new LinearLayout(context);
            linearLayout.AddView(imageView);
            linearLayout.AddView(textView);
            linearLayout.Orientation = Orientation.Horizontal;
            linearLayout.SetGravity(GravityFlags.CenterVertical);
            return linearLayout;
        }
    }
}
