/*
 * Builds a RecyclerView that lists items vertically, with the given data source as its adapter.
 * The view passes itself back to that source, which uses it to find visible cells when selecting
 * or unselecting everything.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FipMobile.File.Cache;
using FipMobile.Ui.Controls.MultiselectView;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;
using SkiaSharp.Views.Forms;
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace FipMobile.Droid.Ui.Views.MultiselectListView
{
    public class AndroidMultiselectListView : RecyclerView
    {
        private readonly AndroidMultiselectListViewDataSource DataSource;

        public AndroidMultiselectListView (AndroidMultiselectListViewDataSource dataSource) : base (RunningDevice.Current.GetAppContext<Context> ()) {
			DataSource = dataSource;
			SetLayoutManager (new LinearLayoutManager (RunningDevice.Current.GetAppContext<Context> ()));
			SetAdapter (DataSource);
			DataSource.RecyclerListView = this;
        }

		public void ReloadData () {
			// The refresh is posted to the main thread, so ReloadData may be called from any
			// thread.
			Device.BeginInvokeOnMainThread (DataSource.NotifyDataSetChanged);
		}

		public void StopActionMode () {
			DataSource.StopActionMode ();
		}
	}
}
