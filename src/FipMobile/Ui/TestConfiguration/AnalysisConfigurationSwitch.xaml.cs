/*
 * Mirrors a boolean view model value in a switch: the switch is set from TypedValue whenever the
 * binding context changes, and each toggle writes the new value back. When the context is not a
 * switch view model, toggles are ignored.
 */
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisConfigurationSwitch
    {
        private AnalysisConfigurationSwitchViewModel _viewModel;

        public AnalysisConfigurationSwitch()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            _viewModel = BindingContext as AnalysisConfigurationSwitchViewModel;
            if (_viewModel != null)
            {
                MySwitch.IsToggled = _viewModel.TypedValue;
            }
        }

        private void SwitchOnToggled(object sender, ToggledEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.TypedValue = e.Value;
            }
        }
    }
}
