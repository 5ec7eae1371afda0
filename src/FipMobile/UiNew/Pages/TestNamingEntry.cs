/*
 * Shows the naming text as one plain label bound to the entry view model's value, placed inside
 * the shared entry layout.
 */
using FipApp.ViewModels;
using Xamarin.Forms;

namespace FipMobile.UiNew.Pages
{
    internal class TestNamingEntry : TestInfoEntry
    {
        readonly Label _label;

        public TestNamingEntry()
            : this(CreateDefaultLabel())
        {

        }

        TestNamingEntry(Label label)
            : base(label)
        {
            _label = label;
            _label.SetBinding(Label.TextProperty, TestInfoEntryViewModel.PropertyValue);
        }
    }
}
