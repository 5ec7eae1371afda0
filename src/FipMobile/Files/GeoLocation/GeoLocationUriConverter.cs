/*
 * Builds a map link for a location: an Apple Maps https query on iOS and a geo: URI elsewhere.
 * Coordinates are written in invariant culture, so the decimal separator is always a dot.
 */
using System;
using System.Globalization;
using Ralsanex.Fip.Models.GeoLocation;
using Xamarin.Forms;

namespace FipMobile.Files.GeoLocation
{
    internal static class GeoLocationUriConverter
    {
        public static string ToDeviceUri(this GeoLocationModel location)
        {
            var templateUrl = string.Empty;
            var platform = Device.RuntimePlatform;
            if (platform == Device.iOS)
            {
                templateUrl = "https://maps.apple.com/?q={0},{1}";
            }
            else
            {
                // Android & UWP
                templateUrl = "geo:{0},{1}?q={0},{1}({2})";
            }

            // The geo: label slot gets an escaped empty string, so 45.5 and 2.25 give
            // geo:45.5,2.25?q=45.5,2.25().
            return string.Format(templateUrl,
                location.Latitude.ToString(CultureInfo.InvariantCulture),
                location.Longitude.ToString(CultureInfo.InvariantCulture), Uri.EscapeUriString(string.Empty));
        }
    }
}
