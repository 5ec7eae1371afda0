/*
 * Plain data holder pairing an Android component name with its icon and label.
 */
using Android.Content;
using Android.Graphics.Drawables;

namespace FipMobile.Droid.Sharing
{
	public class ShareApplicationModel
	{
		public ComponentName ComponentName { get; set; }
		public Drawable Icon { get; set; }
		public string Label { get; set; }
	}
}
