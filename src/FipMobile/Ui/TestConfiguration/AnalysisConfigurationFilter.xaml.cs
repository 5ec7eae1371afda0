/*
 * Code-behind for a XAML filter view that exposes three localized section titles in upper case.
 */
using Xamarin.Forms.Xaml;
using Resources = Ralsanex.Fip.Resources.Properties.Fip.Resources;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisConfigurationFilter
    {
        /// <summary>
        /// ToUpper uses the current culture, so the case mapping follows the device language.
        /// </summary>
        public string InspectionTitle => Resources.InspectionTitle.ToUpper();

        public string ContinuityAndPolarityTitle => Resources.ContinuityAndPolarityTitle.ToUpper();

        public string ConnectorInformationsTitle => Resources.ConnectorInformationsTitle.ToUpper();

        public AnalysisConfigurationFilter()
        {
            InitializeComponent();
        }
    }
}
