/*
 * Opens the analysis configuration editor as a modal page, with a filter view bound to the view
 * model's AnalysisConfiguration. Closing runs a private command that validates the configuration,
 * saves the view model and then closes the modal through the shared close command.
 */
using FipMobile.Ui.TestConfiguration;
using Ralsanex.Fip.ViewModels.Commands;
using Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Mvvm;
using FipApp.Commands;

namespace FipMobile.Ui.Pages
{
	class AnalysisConfigurationPage : ModalPage
	{

		public AnalysisConfigurationPage(CommandFactory commandFactory, AnalysisConfigurationEditionViewModel viewModel) 
			: base(new SimpleCloseAndSaveCmd(viewModel, commandFactory.GetCommand<CloseModalPageCommand>()), 
				   Ralsanex.Fip.Resources.Properties.Fip.Resources.AnalysisConfiguration, 
				   CreateView(viewModel))
		{
		    
		}

	    private static AnalysisConfigurationFilter CreateView(AnalysisConfigurationEditionViewModel viewModel)
	    {
            return new AnalysisConfigurationFilter()
            {
                BindingContext = viewModel.AnalysisConfiguration
            };
        }

		/// <summary>
		/// The _executed flag makes validate, save and close happen at most once per page. A second
		/// Done tap or back press after that does nothing, because the flag is never cleared.
		/// </summary>
		private class SimpleCloseAndSaveCmd : DelegateCommand
		{
			private readonly AnalysisConfigurationEditionViewModel _viewModel;
			private readonly CloseModalPageCommand _closeModaleCmd;
			private bool _executed;

			public SimpleCloseAndSaveCmd(AnalysisConfigurationEditionViewModel viewModel, CloseModalPageCommand closeModaleCmd)
			{
				_viewModel = viewModel;
				_closeModaleCmd = closeModaleCmd;
			}
			public override bool CanExecute(object parameter)
			{
				return true;
			}
			public override void Execute(object parameter)
			{
				if (_executed)
				{
					return;
				}
				_executed = true;
				// Validation runs before saving, and the modal closes in the same call right after
				// the save.
				_viewModel.AnalysisConfiguration.Validate();
				_viewModel.Save();
				_closeModaleCmd.Execute(null);
			}
		}
	}
}
