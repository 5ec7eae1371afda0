using System;
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    /// <summary>
    /// Names of the properties shared by all the pickers.
    /// </summary>
    public abstract class PickerViewModel : BaseViewModel
    {
        /// <summary>
        /// These strings are passed to ChangeProperty as the property names, so they must equal the
        /// names of the properties below for bindings to update.
        /// </summary>
        public static readonly string PropertySelectedIndex = "SelectedIndex";
        public static readonly string PropertyViewModels = "ViewModels";
        public static readonly string PropertyIsEnabled = "IsEnabled";
        public static readonly string PropertyIsVisible = "IsVisible";
    }

    /// <summary>
    /// View model of a picker: the list of all its items, the items the filter lets through and the selected one.
    /// </summary>
    public abstract class PickerViewModel<T> : PickerViewModel where T : PickerItem
    {
        private List<T> _viewModels;
        private int _selectedIndex;
        private bool _isEnabled;
        private bool _isVisible;

        protected PickerViewModel()
            : this(new List<T>())
        {
        }

        protected PickerViewModel(List<T> viewModels)
        {
            // ViewModelsList keeps the given list object itself, while ViewModels starts as a
            // separate copy. Filtering replaces only the shown list, so the full list is never
            // narrowed.
            ViewModelsList = viewModels;
            _viewModels = new List<T>(viewModels);
            // The first item is selected when there are items, and -1 (none) when the list is
            // empty.
            _selectedIndex = _viewModels.Count > 0 ? 0 : -1;
            _isEnabled = true;
            _isVisible = true;
        }

        /// <summary>
        /// Gets or sets all the items of the picker, before filtering.
        /// </summary>
        public List<T> ViewModelsList { get; protected set; }

        /// <summary>
        /// Gets the items shown by the picker (the ones the last filter let through).
        /// </summary>
        public List<T> ViewModels
        {
            get { return _viewModels; }
            private set { ChangeProperty(PropertyViewModels, value, ref _viewModels); }
        }

        /// <summary>
        /// Gets or sets the index of the selected item in <see cref="ViewModels"/> (-1: none).
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            // The setter goes through the virtual ChangeSelectedViewModel so subclasses can react.
            // No range check is made, so any int is stored.
            set { ChangeSelectedViewModel(value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { ChangeProperty(PropertyIsEnabled, value, ref _isEnabled); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { ChangeProperty(PropertyIsVisible, value, ref _isVisible); }
        }

        /// <summary>
        /// Refreshes the items and the selection from the test configurations.
        /// </summary>
        public abstract void Refresh(TestConfigurationsBase testConfigurations);

        /// <summary>
        /// Selects the item at the given index of <see cref="ViewModels"/>.
        /// </summary>
        public virtual void ChangeSelectedViewModel(int selectedIndex)
        {
            ChangeProperty(PropertySelectedIndex, selectedIndex, ref _selectedIndex);
        }

        /// <summary>
        /// Gets the selected item, or null when none is selected.
        /// </summary>
        public T GetSelectedViewModel()
        {
            var viewModels = _viewModels;
            var index = _selectedIndex;
            // An index out of range of the shown list, -1 included, yields null instead of
            // throwing.
            return index >= 0 && index < viewModels.Count ? viewModels[index] : null;
        }

        /// <summary>
        /// Shows only the items of <see cref="ViewModelsList"/> that the filter lets through, then selects the item
        /// at the index given by <paramref name="selectedIndex"/> on the shown items. Without it, the selected item
        /// stays selected if it is still shown, else the first one is.
        /// </summary>
        protected void Filter(Func<T, bool> filter, Func<List<T>, int> selectedIndex)
        {
            // This must be read before ViewModels is replaced, since GetSelectedViewModel indexes
            // the shown list.
            var previous = GetSelectedViewModel();
            var viewModels = ViewModelsList.Where(filter).ToList();
            int index;

            if (selectedIndex != null)
            {
                // The callback's result is used as is, -1 or out of range included.
                index = selectedIndex(viewModels);
            }
            else
            {
                // The same item keeps its selection at its new position. For example, if it was
                // third and the filter drops the first item, it becomes index 1. If it was
                // dropped, the first item is selected, or -1 on an empty list.
                index = previous != null ? viewModels.IndexOf(previous) : -1;
                if (index < 0 && viewModels.Count > 0)
                {
                    index = 0;
                }
            }

            // The list is set before the index, so the index already refers to the new list when
            // SelectedIndex is notified.
            ViewModels = viewModels;
            SelectedIndex = index;
        }
    }
}
