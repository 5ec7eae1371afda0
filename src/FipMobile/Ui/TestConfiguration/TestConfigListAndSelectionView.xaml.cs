/*
 * Code-behind that only loads the XAML-defined layout of the list and selection view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestConfigListAndSelectionView
    {
        public TestConfigListAndSelectionView()
        {
            InitializeComponent();
        }
    }
}
