using Ralsanex.Fip.ViewModels.ViewModels.Identifications;

namespace FipMobile.Ui.Pages
{
	/// <summary>
	/// A page shown as a tab of the identification page.
	/// </summary>
	public interface IEmbededTabbedIdentificationPage
	{
		TabbedViewModel TabbedViewModel { get; }

		void DidBecomeActiveInTabbedPage();

		void DidBecomeDisabledInTabbedPage();
	}
}
