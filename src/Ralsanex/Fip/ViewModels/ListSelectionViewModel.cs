/*
 * Holds a list and a selected index for data binding, and merges fresh data into that list in
 * place. Merge works under _listLock in three passes: it drops items missing from the new data,
 * replaces matched items, and appends new ones. It then clamps the selection, and bumps
 * UpdateCount once if anything changed, so a view can refresh by watching one property.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsanex.Fip.ViewModels
{
	public class ListSelectionViewModel : Mvvm.BaseViewModel
	{
		public ListSelectionViewModel()
		{
		}

		public static readonly string PropertySelectedIndex = "SelectedIndex";
		public static readonly string PropertyUpdateCount = "UpdateCount";
	}

	public class ListSelectionViewModel<T> : ListSelectionViewModel
	{
		protected readonly List<T> _list;
		protected readonly object _listLock;
		protected int _selectedIndex;

		private int _updateCount;

		public ListSelectionViewModel()
		{
			_list = new List<T>();
			// -1 means no item is selected. Merge restores this value whenever the list ends up
			// empty.
			_selectedIndex = -1;
			_listLock = new object();
		}

		public List<T> List
		{
			get
			{
				lock (_listLock)
				{
					return _list;
				}
			}
		}


		public int SelectedIndex
		{
			get
			{
				return _selectedIndex;
			}

			set
			{
				ChangeProperty(PropertySelectedIndex, value, ref _selectedIndex);
			}
		}

		public int UpdateCount
		{
			get
			{
				return _updateCount;
			}
			set
			{
				ChangeProperty(PropertyUpdateCount, value, ref _updateCount);
			}
		}

		/// <summary>
		/// For example, take list [A,B,C] with SelectedIndex 1 and newList [A,C,D]. B has no match,
		/// so the selection moves from 1 to 0. A and C are replaced when replacePredicate finds a
		/// match, and D is appended. The result is [A,C,D] with SelectedIndex 0 and UpdateCount
		/// incremented once.
		/// </summary>
		public virtual void Merge(IList<T> newList, Func<T, T, bool> findPredicate, Func<T, T, bool> replacePredicate)
		{
			lock (_listLock)
			{
				bool listUpdated = false;
				int selectedElemIndex = SelectedIndex;

				List<T> toRemove = new List<T>();

				for (int i = 0; i < _list.Count; i++)
				{
					T currentItem = _list[i];
					if (newList.FirstOrDefault(x => findPredicate(x, currentItem)) == null)
					{
						// A removed selection moves to the previous item, or to the next one when
						// the first item is removed. Index 0 becomes 1, and the later clamping
						// keeps it in range.
						if(i == selectedElemIndex)
						{
							// removing currently selected elem
							selectedElemIndex = selectedElemIndex == 0 ? selectedElemIndex + 1 : selectedElemIndex - 1;
						}
						else if(selectedElemIndex > i)
						{
							// removed bfore selected elem index
							selectedElemIndex--;
						}

						toRemove.Add(currentItem);
						continue;
					}

					T newItem = newList.FirstOrDefault(x => replacePredicate(x, currentItem));
					if (newItem != null)
					{
						listUpdated = true;
						_list[i] = newItem;
					}
				}

				// Removal is deferred until after the scan so that i always matches the original
				// positions used to adjust the selection.
				foreach (T item in toRemove)
				{
					listUpdated = true;
					_list.Remove(item);
				}

				// New items are added at the end in newList order, so their position does not
				// follow newList.
				foreach (T newItem in newList)
				{
					if (_list.FirstOrDefault(x => findPredicate(x, newItem)) == null)
					{
						listUpdated = true;
						_list.Add(newItem);
					}
				}

				// Clamps the adjusted index: an empty list gives -1, and otherwise the index is
				// forced into 0..Count-1.
				if (_list.Count == 0)
				{
					selectedElemIndex = -1;
				}
				else if(selectedElemIndex < 0)
				{
					selectedElemIndex = 0;
				}
				else if (selectedElemIndex >= _list.Count)
				{
					selectedElemIndex = _list.Count - 1;
				}

				// A selection change on its own also counts as an update, so UpdateCount rises
				// even when the items are unchanged.
				if (selectedElemIndex != SelectedIndex)
					listUpdated = true;

				SelectedIndex = selectedElemIndex;
				if (listUpdated)
				{
					UpdateCount++;
				}
			}
		}
	}
}
