/*
 * Device list that re-sorts itself after a merge while keeping the selected item. Property
 * notifications are batched during the merge and raised afterwards once per property name.
 */
using System;
using System.Collections.Generic;

namespace Ralsanex.Fip.ViewModels.ViewModels.Connection
{
    public class SortedFipsListSelectionViewModel : ListSelectionViewModel<Ralsanex.Fip.Models.Fip.FipDescriptor>
    {
        private bool _skipOnPropertyChanged;
        private readonly List<string> _skippedPropertyChanged = new List<string>();
        public override void Merge(IList<Ralsanex.Fip.Models.Fip.FipDescriptor> newList,
            Func<Ralsanex.Fip.Models.Fip.FipDescriptor, Ralsanex.Fip.Models.Fip.FipDescriptor, bool> findPredicate,
            Func<Ralsanex.Fip.Models.Fip.FipDescriptor, Ralsanex.Fip.Models.Fip.FipDescriptor, bool> replacePredicate)
        {
            // Clears names left from the previous merge before suppressing notifications.
            _skippedPropertyChanged.Clear();
            _skipOnPropertyChanged = true;
            base.Merge(newList, findPredicate, replacePredicate);
            // Sorting happens only when the base merge reported an update-count change.
            if (_skippedPropertyChanged.Contains(ListSelectionViewModel.PropertyUpdateCount))
            {
                lock (_listLock)
                {
                    if (_list.Count > 0)
                    {
                        Ralsanex.Fip.Models.Fip.FipDescriptor selectedItem = null;
                        // Keeps the selected object by reference, since its index changes with the
                        // sort.
                        if (_selectedIndex > -1)
                        {
                            selectedItem = _list[_selectedIndex];
                        }

                        // Sort order is `Mode` ascending, then `LinkQuality` descending, then
                        // `SerialNumber` ascending. For example, with equal modes, link quality 80
                        // comes before 40, and on a tie serial "A1" comes before "B2".
                        _list.Sort((a, b) =>
                        {
                            int result = a.Mode.CompareTo(b.Mode);
                            if (result == 0)
                            {
                                result = b.LinkQuality.CompareTo(a.LinkQuality);
                            }

                            if (result == 0)
                            {
                                result = a.SerialNumber.CompareTo(b.SerialNumber);
                            }

                            return result;
                        });

                        // With no prior selection the first item becomes selected; otherwise the
                        // same object is re-selected at its new index. This setter's notification
                        // is also deferred.
                        if (selectedItem == null)
                        {
                            SelectedIndex = 0;
                        }
                        else
                        {
                            SelectedIndex = _list.IndexOf(selectedItem);
                        }
                    }
                }
            }

            // Suppression is turned off before replay so the replayed notifications reach the base
            // class.
            _skipOnPropertyChanged = false;
            foreach (var propName in _skippedPropertyChanged)
            {
                OnPropertyChanged(propName);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // While suppressed, each property name is recorded once, in order of first occurrence.
            if (_skipOnPropertyChanged)
            {
                if (!_skippedPropertyChanged.Contains(propertyName))
                {
                    _skippedPropertyChanged.Add(propertyName);
                }
            }
            else
            {
                base.OnPropertyChanged(propertyName);
            }
        }
    }
}
