namespace FipMobile.Utilities
{
	/// <summary>
	/// Controls the soft keyboard of the platform.
	/// </summary>
	public interface IKeyboardHelper
	{
		/// <summary>
		/// Implemented per platform; the shared code has no keyboard access.
		/// </summary>
		void HideKeyboard();
	}
}
