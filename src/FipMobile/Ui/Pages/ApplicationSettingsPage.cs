/*
 * Shows application settings as a modal page. The base page wraps a user-preferences view built
 * from the given view model and adds the close item.
 */
using FipApp.Commands;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Views;
using FipMobile.ViewModels;
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.Ui.Pages
{
	class ApplicationSettingsPage : ModalPage
	{
		public ApplicationSettingsPage(CloseModalPageCommand command, ApplicationSettingsUserPreferencesViewModel viewModel) : base(command, Ralsanex.Fip.Resources.Properties.Fip.Resources.ApplicationSettings, new UserPreferencesView(viewModel))
		{
		    
		}
	}
}
