/*
 * Restyles TextCell rows from the Forms table renderer, giving their inner layouts, text and
 * header line a dark blue background with white bold text; rows of any other cell type are
 * returned as built.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;
using Color = Android.Graphics.Color;
using ListView = Android.Widget.ListView;
using View = Android.Views.View;

namespace FipMobile.Droid.UI.Renderers {
	public class CustomTableViewModelRenderer : TableViewModelRenderer {
		public CustomTableViewModelRenderer (Context context, ListView listView, TableView tableView) : base (context, listView, tableView) {
		}

		public override View GetView (int position, View view, ViewGroup viewGroup) {
			View preemptiveView = base.GetView (position, view, viewGroup);

            // The exact type comparison means subclasses of TextCell keep the default look.
            if (this.GetCellForPosition(position).GetType() != typeof(TextCell)) {
				return preemptiveView;
			}

			// The casts depend on the base renderer's view tree: an outer LinearLayout whose first
			// child holds the text layout at index 1, and whose second child is the header line.
			var v = (LinearLayout)preemptiveView;
			var v1 = (LinearLayout)v.GetChildAt (0);
			var v2 = (LinearLayout)v1.GetChildAt (1);

			v1.SetBackgroundColor (Color.Rgb (0, 58, 99));
			v2.SetBackgroundColor (Color.Rgb (0, 58, 99));

			var textView = (TextView)v2.GetChildAt (0);
			textView.SetBackgroundColor (Color.Rgb (0, 58, 99));
			textView.SetTextColor (Color.Rgb (255, 255, 255));
			textView.Typeface = Typeface.DefaultBold;

			var headerLine = v.GetChildAt (1);
			headerLine.SetBackgroundColor (Color.Rgb (0, 58, 99));
			return preemptiveView;
		}
	}
}
