using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels
{
	/// <summary>
	/// View model of the main view's status bar.
	/// </summary>
	public class StatusBarViewModel : BaseViewModel
	{
	}
}
