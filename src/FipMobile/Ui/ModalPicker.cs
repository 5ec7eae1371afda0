/*
 * Shows a titled value with an arrow and, when tapped, pushes a modal page holding a list from
 * which the user picks SelectedItem. Each ItemsSource object is wrapped in a
 * ModalPickerItemViewModel so the list can show a check mark, and the wrapper whose Content is
 * SelectedItem gets IsSelected. The property changing and changed overrides keep that mark in
 * step: the old wrapper is unchecked before ItemsSource or SelectedItem changes, and the new one
 * is checked afterwards. A tapped row writes its Content back to SelectedItem, which flows out
 * through the two-way binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FipMobile.Commands;
using FipMobile.Ui.Utilities;
using FipMobile.ViewModels.Ui;
using Ralsanex.Mvvm;
using Xamarin.Forms;

namespace FipMobile.Ui
{
    /// <summary>
    /// A control that is a listview in a modal page.
    /// </summary>
    internal partial class ModalPicker : StackLayout
    {
        private static readonly string ArrowFile = "ic_menu_next_medium_dorlerex_light_blue";

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof (IEnumerable),
                typeof (ModalPicker),
                default (IEnumerable),
                BindingMode.OneWay);

        /// <summary>
        /// Reuses the ItemsView property object, but the ItemTemplate accessor below reads and
        /// writes _listView directly instead of this bindable property.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = ItemsView<Cell>.ItemTemplateProperty;

        /// <summary>
        /// Two-way, so a value picked from the list reaches the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
                nameof(SelectedItem),
                typeof (object),
                typeof (ModalPicker),
                default (object),
                BindingMode.TwoWay);

        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(
                nameof(Title),
                typeof (string),
                typeof (ModalPicker),
                default (string),
                BindingMode.OneWay);

        private Label _title;

        private ListView _listView;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return _listView.ItemTemplate; }
            set { _listView.ItemTemplate = value; }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// InitTitle must run before InitLayout, which adds _title to the layout.
        /// </summary>
        public ModalPicker()
        {
            InitTitle();
            InitListView();
            InitLayout();
            InitGestureRecognizers();
        }

        private void InitTitle()
        {
            _title = new Label
                     {
                         BindingContext = this,
                         LineBreakMode = LineBreakMode.TailTruncation,
                         TextColor = Styles.DORLEREXLightBlue
                     };

            // Shows Title in upper case; BindingContext is the picker itself, so the path names
            // the picker's own property.
            _title.SetBinding(Label.TextProperty, TitleProperty.PropertyName, BindingMode.OneWay,
                              converter: new StringValueConverter(StringValueConverter.ConversionType.ToUpper));
        }

        private DataTemplate CreateItemTemplate()
        {
            return new DataTemplate(() => new ModalPickerItemView());
        }

        /// <summary>
        /// Resets the list's own selection so the row highlight does not stay; the chosen row is
        /// marked by the check image bound to IsSelected instead.
        /// </summary>
        private void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;
            listView.SelectedItem = null;
        }

        private void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var listView = sender as ListView;

            // Rows are the wrappers built in SetListViewItemsSource, so Content is the original
            // ItemsSource object; assigning it to SelectedItem runs the changing and changed hooks
            // that move the check mark.
            var viewModel = e.Item as ModalPickerItemViewModel;

            SelectedItem = viewModel.Content;
        }

        private void InitLayout()
        {
            var selectedItem = new Label
                               {
                                   BindingContext = this,
                                   LineBreakMode = LineBreakMode.TailTruncation,
                                   TextColor = Styles.DORLEREXDarkBlue
                               };

            // Shows the current SelectedItem as text through ObjectToStringConverter.
            selectedItem.SetBinding(Label.TextProperty, SelectedItemProperty.PropertyName, BindingMode.OneWay,
                                    converter: new Converters.ObjectToStringConverter());

            var textAndValue = new StackLayout
                               {
                                   HorizontalOptions = LayoutOptions.FillAndExpand,
                                   Orientation = StackOrientation.Vertical
                               };

            textAndValue.Children.Add(_title);
            textAndValue.Children.Add(selectedItem);

            var arrow = new Image
                        {
                            Aspect = Aspect.AspectFit,
                            BindingContext = this,
                            HorizontalOptions = LayoutOptions.End,
                            Source = ArrowFile,
                            VerticalOptions = LayoutOptions.Center
                        };

            // Bound to the picker's own IsEnabled, so the arrow is hidden while the picker is
            // disabled.
            arrow.SetBinding(IsVisibleProperty, nameof(IsEnabled));

            var valueView = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal
                            };

            valueView.Children.Add(textAndValue);
            valueView.Children.Add(arrow);

            Children.Add(valueView);
        }

        private void InitGestureRecognizers()
        {
            // A tap anywhere on the picker opens the list page.
            var gestureRecognizer = new TapGestureRecognizer();
            var command = new Command(OpenPage);
            gestureRecognizer.Command = command;

            GestureRecognizers.Add(gestureRecognizer);
        }

        private async void OpenPage()
        {
            // Highlights the picker during the push; PushModalAsync completes once the page is
            // shown, not when it is closed, so the colour is reset right after the push.
            BackgroundColor = Styles.DORLEREXMediumBlue;
            Page page = CreatePage();
            await Navigation.PushModalAsync(page);
            BackgroundColor = Color.Transparent;
        }

        private Page CreatePage()
        {
            // The same _listView instance is placed on a new ContentPage each time the list is
            // opened.
            var contentPage = new ContentPage
                              {
                                  Content = _listView,
                                  Title = Title
                              };

            return new SimpleModalPage(contentPage);
        }

        protected override void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            // Runs before the new value is stored, while _listViewSelectedItem still points at the
            // old checked wrapper.
            if (propertyName == ItemsSourceProperty.PropertyName ||
                propertyName == SelectedItemProperty.PropertyName)
            {
                ClearListViewSelectedItem();
            }
        }

        private void ClearListViewSelectedItem()
        {
            if (_listViewSelectedItem != null)
            {
                _listViewSelectedItem.IsSelected = false;
            }

            _listViewSelectedItem = null;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == ItemsSourceProperty.PropertyName)
            {
                OnItemsSourceChanged();
            }
            else if (propertyName == SelectedItemProperty.PropertyName)
            {
                SetListViewSelectedItem();
            }
        }

        /// <summary>
        /// Wrapper that currently has IsSelected set, kept so its check mark can be cleared before
        /// the next change.
        /// </summary>
        private ModalPickerItemViewModel _listViewSelectedItem;

        private void OnItemsSourceChanged()
        {
            // Selection is re-applied after the rebuild because the new wrappers replace those
            // that held the check mark.
            SetListViewItemsSource();
            SetListViewSelectedItem();
        }

        private void SetListViewItemsSource()
        {
            var viewModels = new List<ModalPickerItemViewModel>();
            // A null ItemsSource yields an empty list; for ItemsSource { "A", "B" } two wrappers
            // are made, with Content "A" and "B".
            foreach (var obj in ItemsSource ?? Enumerable.Empty<object>())
            {
                viewModels.Add(new ModalPickerItemViewModel { Content = obj });
            }
            _listView.ItemsSource = viewModels;
        }

        private void SetListViewSelectedItem()
        {
            var items = _listView.ItemsSource as List<ModalPickerItemViewModel>;
            if (items != null )
            {
                // Content == SelectedItem compares object references, so only the very instance
                // found in ItemsSource matches; with no match the field becomes null and no row is
                // checked.
                _listViewSelectedItem = items.FirstOrDefault(x => x.Content == SelectedItem);
            }

            if (_listViewSelectedItem != null)
            {
                _listViewSelectedItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Modal wrapper for the list page, whose close command is built from that content page.
        /// </summary>
        private class SimpleModalPage : Pages.ModalPage
        {
            public SimpleModalPage(Page page) : base(new SimpleCloseCmd(page), page)
            { }
        }
    }
}
