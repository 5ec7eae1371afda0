/*
 * Binds each RecyclerView row by rendering a Forms DataTemplate into a CellViewAdapter. Items are
 * read straight from the list, or, when the list is an ICacheController, from its cache, with a
 * background fetch on a miss. A CancellationTokenSource kept per position stops a late fetch from
 * binding into a row that was rebound or detached in the meantime. A long click starts a
 * contextual action mode on MainActivity in which taps toggle selection; its menu deletes, shares,
 * or selects and unselects all through the delegate.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using FipMobile.File.Cache;
using FipMobile.Ui.Controls.MultiselectView;
using Ralsanex.Fip.Resources.Properties.Fip;
using Ralsanex.Mvvm;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace FipMobile.Droid.Ui.Views.MultiselectListView {
	public class AndroidMultiselectListViewDataSource : RecyclerView.Adapter, ActionMode.ICallback {
		private readonly DataTemplate _itemsTemplate;
		private readonly IList _items;
		/// <summary>
		/// Keys are selected positions. The value is the item loaded when the row was toggled, or
		/// null after select-all, in which case GetSelecteditems loads it later.
		/// </summary>
		private readonly Dictionary<int, NotifierObject> _selecteditems;
		/// <summary>
		/// Holds the pending load for each bound position; an entry is removed once its row is
		/// bound or the load is canceled.
		/// </summary>
		private readonly IDictionary<int, CancellationTokenSource> _cancellationTokensSources;
		private View _formsListView;

		public IMultiselectListViewDelegate Delegate;
		public AndroidMultiselectListView RecyclerListView;

		private ActionMode _actionMode;
        IMenuItem _deleteItemMenu;
        IMenuItem _shareItemMenu;
        IMenuItem _selectAllItemMenu;


        public AndroidMultiselectListViewDataSource (IList items, DataTemplate itemsTemplate, IMultiselectListViewDelegate viewDelegate, View FormsView) {
			_items = items;
			_itemsTemplate = itemsTemplate;
			Delegate = viewDelegate;
			_formsListView = FormsView;
			_selecteditems = new Dictionary<int, NotifierObject> ();
			_cancellationTokensSources = new ConcurrentDictionary<int, CancellationTokenSource> ();
		}

        /// <summary>
        /// A null list shows zero rows.
        /// </summary>
        public override int ItemCount => _items == null ? 0 : _items.Count;

        #region Adapter methods

        public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType) {
			var view = new CellViewAdapter (OnClick, OnLongClick,RunningDevice.Current.GetAppContext<Context>());
			return view;
		}

		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position) {

			// Any load still pending for this position is canceled first, so only the newest bind
			// can write to the row.
			if (_cancellationTokensSources.TryGetValue (position, out CancellationTokenSource pendingTokenSource)) {
				pendingTokenSource.Cancel ();
				_cancellationTokensSources.Remove (position);
			}

			var cancelationTokenSource = new CancellationTokenSource ();
			_cancellationTokensSources.Add (position, cancelationTokenSource);

			var cellAdapter = holder as CellViewAdapter;
			if (cellAdapter == null) {
				return;
			}

			// This callback runs only after a background fetch. It checks the token both before
			// and after moving to the main thread, because the row can be rebound or detached in
			// between.
			NotifierObject notifier = GetDataAtIndex (position, (obj) => {
				if (cancelationTokenSource.Token.IsCancellationRequested) {
					return;
				}

				Device.BeginInvokeOnMainThread (() => {
					if (cancelationTokenSource.Token.IsCancellationRequested) {
						return;
					}
					cellAdapter.BindContent(_itemsTemplate, obj, _formsListView, IsItemSelected(position));
					_cancellationTokensSources.Remove (position);
				});
			}, cancelationTokenSource);

			// A non-null result means the item was available at once, from the plain list or a
			// cache hit, so the row is bound right away.
			if (notifier != null) {
				cellAdapter.BindContent(_itemsTemplate, notifier, _formsListView, IsItemSelected(position));
				_cancellationTokensSources.Remove (position);
			}
		}

		/// <summary>
		/// Synchronous lookup used for clicks and selection: on a cache miss the helper queues a
		/// fetch whose result is discarded, then RetrieveItem is called again here and its result
		/// is returned.
		/// </summary>
		private NotifierObject GetDataAtIndex(int index) {
			NotifierObject requestItem = GetDataAtIndex (index, (obj) => { }, null);
			if (requestItem != null) {
				return requestItem;
			}

			var cacheController = _items as ICacheController;
			if (cacheController != null) {
				return cacheController.RetrieveItem(index) as NotifierObject;
			}
			return (null);
		}

		/// <summary>
		/// Returns the item when it is available without waiting. On a cache miss it queues
		/// RetrieveItem on TaskRunner, passes the result to callback and returns null. A null token
		/// makes the load uncancelable, and items that are not NotifierObject come back as null.
		/// </summary>
		private NotifierObject GetDataAtIndex (int index, Action<NotifierObject> callback, CancellationTokenSource token) {
			NotifierObject notifier;

			var cacheController = _items as ICacheController;

			if (cacheController == null) {
				notifier = _items [index] as NotifierObject;
			} else {
				object itemFromCache = cacheController.GetCachedItem(index);
				if (itemFromCache != null) {
					notifier = itemFromCache as NotifierObject;
				} else {
					if ((token != null) && token.IsCancellationRequested) {
						return null;
					}

					TaskRunner.Current.Run(() => {
						if ((token != null) && token.IsCancellationRequested)
						{
							return;
						}

						var returnItem = cacheController.RetrieveItem(index) as NotifierObject;
						if ((callback != null)) {
							callback(returnItem);
						}
					});
					return null;
				}
			}

			return notifier;
		}

		#endregion


		#region Clicks Events

		/// <summary>
		/// Outside action mode a tap reports the item to the delegate, after OnDestroyActionMode
		/// clears any leftover selection.
		/// </summary>
		private void OnClick (CellViewAdapter cellView, int position) {
			if (_actionMode == null) {
				OnDestroyActionMode (_actionMode);
				Delegate.UserSelectedItem (GetDataAtIndex(position), position);
			} else {
				ToogleSelectItem (cellView, position);
			}
		}

		/// <summary>
		/// The first long click starts the mode and selects the pressed row; it does nothing if
		/// MainActivity is not in the container. Inside the mode it acts like a tap.
		/// </summary>
		private void OnLongClick (CellViewAdapter cellView, int position) {
			if (_actionMode == null) {
				var mainActivity = FipApplicationAndroid.Current.Container.Get<MainActivity>();
				if (mainActivity == null) {
					return;
				}
				_actionMode = mainActivity.StartActionMode(this);
				ToogleSelectItem(cellView, position);
			} else {
				OnClick (cellView, position);
			}
		}

		#endregion

		#region ActionMode methods

		/// <summary>
		/// Delete runs on the UI thread and share runs off it. Select-all works as a toggle: with 3
		/// of 5 rows selected all 5 become selected, and with 5 of 5 selected none remain.
		/// </summary>
		public bool OnActionItemClicked (ActionMode mode, IMenuItem item) {
			if (item == _deleteItemMenu) {
                TaskRunner.Current.RunOnUiThread(DeleteSelectedItems);
            } else if (item == _shareItemMenu) {
				TaskRunner.Current.RunNotOnUiThread(ShareSelectedItems);
			} else if (item == _selectAllItemMenu) {
				if (_selecteditems.Count != ItemCount) {
					SelectAllItems ();
				} else {
					UnSelectAllItems ();
				}
			} else {
				return false;
			}

			return true;
		}

		public bool OnCreateActionMode (ActionMode mode, IMenu menu) {
			// The items are kept in fields so OnActionItemClicked can tell them apart by
			// reference.
			_deleteItemMenu = menu.Add (FipResources.Get("Delete"));
			_deleteItemMenu.SetIcon (Resource.Drawable.ic_delete);

			_shareItemMenu = menu.Add (FipResources.Get("Share"));
			_shareItemMenu.SetIcon(Resource.Drawable.share_bold);

			_selectAllItemMenu = menu.Add (FipResources.Get("SelectAll"));
			_selectAllItemMenu.SetIcon (Resource.Drawable.check_all);

			return true;
		}

		/// <summary>
		/// OnClick also calls this directly with a null mode, only to clear the selection.
		/// </summary>
		public void OnDestroyActionMode (ActionMode mode) {
			_actionMode = null;
            _deleteItemMenu = _shareItemMenu = _selectAllItemMenu = null;
            
            UnSelectAllItems();
		}

		public bool OnPrepareActionMode (ActionMode mode, IMenu menu) {
			// False tells Android the menu was left unchanged.
			return false;
		}

		/// <summary>
		/// Every index is stored with a null value, so items load only when GetSelecteditems needs
		/// them. Visible cells are marked at once; the others pick up the state through
		/// IsItemSelected when they are bound.
		/// </summary>
		private void SelectAllItems () {
			TaskRunner.Current.RunOnUiThread ( () => {
				_selecteditems.Clear ();
				for (int idx = 0; idx < ItemCount; idx++) {
					_selecteditems.Add (idx, null);
					if (RecyclerListView.FindViewHolderForLayoutPosition (idx) is CellViewAdapter cellView) {
						cellView.SetSelected (true);
					}
				}
				ReloadData();
			});
		}

		private void UnSelectAllItems () {
			TaskRunner.Current.RunOnUiThread ( () => {
				foreach (KeyValuePair<int ,NotifierObject> itemSelected in _selecteditems) {
					if (RecyclerListView.FindViewHolderForLayoutPosition (itemSelected.Key) is CellViewAdapter cellView) {
						cellView.SetSelected (false);
					}
				}
				_selecteditems.Clear ();
				ReloadData();
			});
		}

		/// <summary>
		/// The selection is cleared only when the delegate's export returns true.
		/// </summary>
		private void ShareSelectedItems () {
			if ((_selecteditems.Count > 0) && Delegate.UserAskedToExportItems (GetSelecteditems(), null)) {
				TaskRunner.Current.RunOnUiThread(UnSelectAllItems);
			}
		}

		/// <summary>
		/// Once the delegate confirms, the selection is cleared and the list reloaded; the action
		/// mode itself stays open.
		/// </summary>
		private async void DeleteSelectedItems () {
			if (_selecteditems.Count > 0) {
				bool userAccepted = await Delegate.UserAskedToDeleteItems (GetSelectedItemsIndexes());
				if (userAccepted) {
					_selecteditems.Clear ();
					ReloadData ();
				}
			}
		}

		#endregion

		private void ToogleSelectItem (CellViewAdapter selectedCellView,int position) {
			
			bool alreadySelected = IsItemSelected (position);
			if (alreadySelected) {
				_selecteditems.Remove (position);
			} else {
				// The item is stored at toggle time so sharing need not look it up again.
				_selecteditems.Add (position, GetDataAtIndex (position));
			}

			selectedCellView.SetSelected (!alreadySelected);
            // Rebinding the row passes the new selected state into BindContent.
            NotifyItemChanged(position);
		}

		private bool IsItemSelected (int itemDataPosition) {
			return _selecteditems.ContainsKey (itemDataPosition);
		}

		/// <summary>
		/// The result follows dictionary enumeration order.
		/// </summary>
		private List<NotifierObject> GetSelecteditems () {
			var result = new List<NotifierObject> ();
			foreach (var item in _selecteditems) {
				NotifierObject dataItem = null;
				if (item.Value == null) {
					dataItem = GetDataAtIndex (item.Key);
				} else {
					dataItem = item.Value;
				}
				result.Add (dataItem);
			}
			return result;
		}

		/// <summary>
		/// The order follows dictionary enumeration, which is not guaranteed to be ascending.
		/// </summary>
		private int[] GetSelectedItemsIndexes () {
			var result = new int[_selecteditems.Count];
			int idx = 0;
			foreach (var item in _selecteditems) {
				result[idx] = item.Key;
				idx++;
			}
			return result;
		}

		/// <summary>
		/// Cancels a pending load for the detached row's layout position, so the fetched item is
		/// not bound into it later.
		/// </summary>
		public override void OnViewDetachedFromWindow (Java.Lang.Object holder) {
			var view = holder as RecyclerView.ViewHolder;
			var viewIndex = view.LayoutPosition;

			CancellationTokenSource  cancellationTokenSource;
			_cancellationTokensSources.TryGetValue (viewIndex, out cancellationTokenSource);

			if (cancellationTokenSource != null) {
				cancellationTokenSource.Cancel ();
				_cancellationTokensSources.Remove (viewIndex);
			}

			base.OnViewDetachedFromWindow (holder);
		}

		public void ReloadData () {
			NotifyDataSetChanged ();
		}

		public void StopActionMode () {
			// Finishing the mode makes Android call OnDestroyActionMode, which clears the
			// selection; nothing happens when no mode is active.
			_actionMode?.Finish();
        }
    }
}
