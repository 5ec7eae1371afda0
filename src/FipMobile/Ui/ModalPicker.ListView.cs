using Xamarin.Forms;

namespace FipMobile.Ui
{
    /// <summary>
    /// The list view of <see cref="ModalPicker"/> shown in its modal page.
    /// </summary>
    internal partial class ModalPicker
    {
        /// <summary>
        /// Each row is a ModalPickerItemView. ItemSelected only clears the native highlight. A tap
        /// is what sets the picker's SelectedItem.
        /// </summary>
        private void InitListView()
        {
            _listView = new ListView
                        {
                            ItemTemplate = CreateItemTemplate()
                        };

            _listView.ItemSelected += OnListViewItemSelected;
            _listView.ItemTapped += OnListViewItemTapped;
        }
    }
}
