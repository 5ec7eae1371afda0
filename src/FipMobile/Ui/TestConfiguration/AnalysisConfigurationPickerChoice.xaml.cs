/*
 * Handles taps in the choice list by asking the bound AnalysisConfigurationItemViewModel to select
 * the tapped choice by name.
 */
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AnalysisConfigurationPickerChoice
	{
		public AnalysisConfigurationPickerChoice()
		{
			InitializeComponent();
		}

        void ListViewOnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var vm = BindingContext as AnalysisConfigurationItemViewModel;

            // Taps are ignored unless both the binding context and the tapped row have the
            // expected view model types.
            if (vm == null)
                return;

            var choice = e.Item as AnalysisConfigurationItemChoiceViewModel;

            if (choice == null)
                return;

            vm.ChangeSelection(choice.Name);
        }
    }
}
