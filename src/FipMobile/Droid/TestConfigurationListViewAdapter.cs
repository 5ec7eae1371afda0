/*
 * Wraps the Xamarin.Forms cell adapter held inside a header-wrapping list adapter and forwards
 * every data and view call to it, adding a single-row contextual action mode on top. A long click
 * on an editable list starts the mode on MainActivity. While the mode is active, taps choose one
 * row, which GetView highlights, and the one menu item shows, hides or removes that test
 * configuration through the view model. Setting ActionModeSelectedIndex refreshes the menu item
 * and redraws the rows, so the item added in OnCreateActionMode must exist before the index is set
 * through the property.
 */
using System;
using System.Linq;

using Android.Graphics;
using Android.Views;
using Android.Widget;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms.Platform.Android;

namespace FipMobile.Droid {
	public class TestConfigurationListViewAdapter : BaseAdapter<Object>, AdapterView.IOnItemLongClickListener, AdapterView.IOnItemClickListener, ActionMode.ICallback {
		private static Color HighlightBackgroundColor = Color.Argb (120,200,200,200);
		private static Color DefaultBackgroundColor = Color.Transparent;
		private readonly CellAdapter _originalAdapter;
		private readonly TestConfigurationFilteredListViewModel _viewModel;

		private ActionMode _actionMode;
		private IMenuItem _hideMenuItem;
		/// <summary>
		/// -1 means no row is chosen: the menu item stays hidden and OnActionItemClicked does
		/// nothing.
		/// </summary>
		private int _actionModeSelectedIndex;
		public int ActionModeSelectedIndex {
			get { return _actionModeSelectedIndex; }
			set {
				_actionModeSelectedIndex = value;
				RefreshHideMenuItem ();
				NotifyDataSetChanged ();
			}
		}


		/// <summary>
		/// The field is set directly instead of through the property, because RefreshHideMenuItem
		/// would touch a menu item that does not exist yet.
		/// </summary>
		public TestConfigurationListViewAdapter(HeaderViewListAdapter superAdapter, TestConfigurationFilteredListViewModel viewModel) {
			_originalAdapter = superAdapter.WrappedAdapter as CellAdapter;
			_viewModel = viewModel;
			_actionModeSelectedIndex = -1;
		}
			
		public override long GetItemId (int position) {
			return _originalAdapter.GetItemId (position);
		}

		public override View GetView (int position, View convertView, ViewGroup parent) {
			
			var originalCell = _originalAdapter.GetView (position, convertView, parent) as ViewGroup;
			// Both branches set a color, since a reused convertView may still carry the highlight
			// from another row.
			if (position == ActionModeSelectedIndex) {
				originalCell.SetBackgroundColor (HighlightBackgroundColor);
			} else {
				originalCell.SetBackgroundColor (DefaultBackgroundColor);
			}
			return originalCell;
		}

		public override int GetItemViewType (int position) {
			return _originalAdapter.GetItemViewType (position);
		}

		public override int Count {
			get {
				return _originalAdapter.Count;
			}
		}

		public override Object this [int index] {
			get {
				return _originalAdapter [index];
			}
		}

		/// <summary>
		/// Forwarding here makes the property setter's refresh reach the observers, which are
		/// registered on the wrapped adapter.
		/// </summary>
		public override void NotifyDataSetChanged () {
			_originalAdapter.NotifyDataSetChanged ();
		}

		public override bool AreAllItemsEnabled () {
			return _originalAdapter.AreAllItemsEnabled ();
		}

		public override Java.Lang.Object GetItem (int position) {
			return _originalAdapter.GetItem (position);
		}

		public override View GetDropDownView (int position, View convertView, ViewGroup parent) {
			return _originalAdapter.GetDropDownView (position, convertView, parent);
		}

		public override bool IsEnabled (int position) {
			return _originalAdapter.IsEnabled (position);
		}

		public override bool IsEmpty {
			get {
				return _originalAdapter.IsEmpty;
			}
		}

		public override void RegisterDataSetObserver (Android.Database.DataSetObserver observer) {
			_originalAdapter.RegisterDataSetObserver (observer);
		}

		public override void NotifyDataSetInvalidated () {
			_originalAdapter.NotifyDataSetInvalidated ();
		}

		public override void UnregisterDataSetObserver (Android.Database.DataSetObserver observer) {
			_originalAdapter.UnregisterDataSetObserver (observer);
		}

		#region Listeners

		public bool OnItemLongClick (AdapterView parent, View view, int position, long id) {
			
			// Only one mode is started, and only for an editable view model. Returning true in
			// every case consumes the long press.
			if ((_actionMode == null) && _viewModel.IsEditable) {
				var mainActivity = FipApplicationAndroid.Current.Container.Get<MainActivity> (); 
				_actionMode = mainActivity.StartActionMode (this);
			} 
			return true;
		}

		/// <summary>
		/// In action mode a tap only picks the row. Otherwise the tap goes to the Forms adapter's
		/// click handling and the row's background is reset.
		/// </summary>
		public void OnItemClick (AdapterView parent, View view, int position, long id) {
			if (_actionMode != null) {
				ActionModeSelectedIndex = position;
			} else {
				_originalAdapter.OnItemClick (parent, view, position, id);
				view.SetBackgroundColor (DefaultBackgroundColor);
			}
		}

		public bool OnActionItemClicked (ActionMode mode, IMenuItem item) {
			if (ActionModeSelectedIndex == -1) {
				return false;			
			}
            // The row position is used directly as the index into TestConfigurationsList.
            var selectedtestconfig = _viewModel.TestConfigurationsList.ElementAt (ActionModeSelectedIndex);
            
            if(selectedtestconfig.IsHidden){
                _viewModel.Show(selectedtestconfig);
            }
            else{
                _viewModel.HideOrRemove(selectedtestconfig);
            }

            // Resetting to -1 hides the menu item again and removes the highlight.
            ActionModeSelectedIndex = -1;
			return true;
		}
			
		public bool OnCreateActionMode (ActionMode mode, IMenu menu) {
			_viewModel.IsEditing = true; 
			// The item is added without a title. RefreshHideMenuItem sets its icon and visibility
			// for each selection.
			_hideMenuItem = menu.Add ("");
			return true;
		}

		public bool OnPrepareActionMode (ActionMode mode, IMenu menu) {
			// Any earlier pick is cleared so the menu item starts hidden.
			ActionModeSelectedIndex = -1;
			return true;
		}

		public void OnDestroyActionMode (ActionMode mode) {
			ActionModeSelectedIndex = -1;
			// Clearing the mode lets the next long click start a new one.
			_actionMode = null;
			_viewModel.IsEditing = false;
		}
		#endregion

		/// <summary>
		/// The menu item is hidden when no row is picked or the picked configuration IsSelected.
		/// Otherwise the icon is delete for user-imported configurations, show for hidden ones and
		/// hide for the rest; a configuration that is both user-imported and hidden gets delete,
		/// since that check comes first.
		/// </summary>
		private void RefreshHideMenuItem () {
			if (ActionModeSelectedIndex == -1) {
				_hideMenuItem.SetVisible (false);
				return;
			}

			var testConfig = _viewModel.TestConfigurationsList.ElementAt (ActionModeSelectedIndex);

			if (testConfig.IsSelected) {
				_hideMenuItem.SetVisible (false);
				return;
			}

			if (testConfig.IsUserImported) {
				_hideMenuItem.SetIcon (Resource.Drawable.ic_delete);
			} else if (testConfig.IsHidden) {
				_hideMenuItem.SetIcon (Resource.Drawable.ic_show_test_config);
			} else {
				_hideMenuItem.SetIcon (Resource.Drawable.ic_hide_test_config);
			}

			_hideMenuItem.SetVisible (true);
		}
	}
}
