/*
 * Shows the About screen as a modal page. The shared user-preferences view is bound to the given
 * view model, and that view model's two commands are set here to open the EULA and open-source
 * license pages as further modals.
 */
using Xamarin.Forms;
using FipApp.Commands;
using FipMobile.UiNew.Pages;
using FipMobile.Ui.Utilities;
using FipMobile.Ui.Views;
using FipMobile.ViewModels;
using Ralsanex.Fip.Resources.Properties;

namespace FipMobile.Ui.Pages
{
	class AboutPage : ModalPage
	{
		private readonly ViewFactory _viewFactory;

		public AboutPage(CloseModalPageCommand command, ViewFactory viewFactory, AboutUserPreferencesViewModel viewModel) : base(command, Ralsanex.Fip.Resources.Properties.Fip.Resources.About, null)
		{
			_viewFactory = viewFactory;
			viewModel.OpenEulaCommand = new Command(OpenEulaPage);
			viewModel.OpenOpenSourceLicenseCommand = new Command(OpenOpenSourceLicensePage);
			var userPrefView = new UserPreferencesView(viewModel);
			// The base constructor was given a null view, so the inner content page stays empty
			// until SetView fills it here.
			SetView(userPrefView);
		}

		private void OpenEulaPage()
		{
			PushPage(_viewFactory.GetPage<EulaPage>());
		}

		private void OpenOpenSourceLicensePage()
		{
			PushPage(_viewFactory.GetPage<OpenSourceLicensesPage>());
		}
	}
}
