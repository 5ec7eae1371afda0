/*
 * Shows help as a modal page holding the shared user-preferences view built from the help view
 * model, closed by the given command.
 */
using FipApp.Commands;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Views;
using FipMobile.ViewModels;
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.Ui.Pages
{
	class HelpPage : ModalPage
	{
		public HelpPage(CloseModalPageCommand command, HelpUserPreferencesViewModel viewModel) : base(command, Ralsanex.Fip.Resources.Properties.Fip.Resources.Help, new UserPreferencesView(viewModel))
		{
			
		}
	}
}
