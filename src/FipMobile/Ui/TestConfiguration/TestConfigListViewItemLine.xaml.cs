/*
 * Code-behind for the test configuration list item templates, plus a converter that maps a boolean
 * highlight flag to the highlighted or normal background colour.
 */
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace FipMobile.Ui.TestConfiguration
{
    internal class HighlightedToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a bool: true gives HighlightColor, false gives
            // UnHighlightedColor, and a null value throws on unboxing.
            return (bool) value ? Styles.HighlightColor : Styles.UnHighlightedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestConfigListViewItem
    {
        public TestConfigListViewItem()
        {
            InitializeComponent();
        }
    }

    public partial class TestConfigListViewItemLine
    {
        public TestConfigListViewItemLine()
        {
            InitializeComponent();
        }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestConfigResultListViewItem
    {
        public TestConfigResultListViewItem()
        {
            InitializeComponent();
        }
    }
}
