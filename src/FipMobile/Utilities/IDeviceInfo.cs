namespace FipMobile.Utilities
{
	/// <summary>
	/// What the application needs to know of the device it runs on.
	/// </summary>
	public interface IDeviceInfo
	{
		/// <summary>
		/// Every member is answered by the platform implementation at call time.
		/// </summary>
		int ScreenDensity();

		string AppVersion();

		string BuildVersion();

		string Locale();

		string BaseUrl();
	}
}
