/*
 * Shows support information as a modal page holding the shared user-preferences view built from
 * the support view model.
 */
using FipApp.Commands;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Views;
using FipMobile.ViewModels;
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.Ui.Pages
{
	class SupportPage : ModalPage
	{
		public SupportPage(CloseModalPageCommand command, SupportUserPreferencesViewModel viewModel) : base(command, Ralsanex.Fip.Resources.Properties.Fip.Resources.Support, new UserPreferencesView(viewModel))
		{
			
		}
	}
}
