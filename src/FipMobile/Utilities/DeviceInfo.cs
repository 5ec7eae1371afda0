/*
 * Static facade that forwards every device query to the IDeviceInfo instance in Current.
 */
namespace FipMobile.Utilities
{
  public static class DeviceInfo
  {
    /// <summary>
    /// Must be assigned before any method is called, because each method dereferences it.
    /// </summary>
    public static IDeviceInfo Current { get; set;}

    public static int ScreenDensity()
    {
       return Current.ScreenDensity();
    }

    public static string AppVersion()
    {
       return Current.AppVersion();
    }

    public static string BuildVersion()
    {
      return Current.BuildVersion();
    }

    public static string Locale()
    {
      return Current.Locale();
    }

    public static string BaseUrl()
    {
      return Current.BaseUrl();
    }
  }
}
