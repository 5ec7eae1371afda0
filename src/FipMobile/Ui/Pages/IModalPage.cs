namespace FipMobile.Ui.Pages
{
	/// <summary>
	/// A page shown modally, that can be closed.
	/// </summary>
	public interface IModalPage
	{
		bool CanClose { get; }

		void Close();
	}
}
