/*
 * XAML-defined view; its constructor only loads the markup through InitializeComponent.
 */
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnalysisConfigurationString
	{
		public AnalysisConfigurationString()
		{
            InitializeComponent();
        }
	}
}
