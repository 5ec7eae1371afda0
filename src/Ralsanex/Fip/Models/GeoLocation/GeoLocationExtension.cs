/*
 * Formats a location as "latitude, longitude" using the hemisphere-suffixed forms, or returns an
 * empty string when either coordinate is NaN, as in a default-constructed model.
 */
using System;

namespace Ralsanex.Fip.Models.GeoLocation
{
    public static class GeoLocationExtension
    {
        public static string ToIdentificationString(this GeoLocationModel location)
        {
            if (double.IsNaN(location.Latitude) || double.IsNaN(location.Longitude))
            {
                return String.Empty;
            }

            return location.FormattedLatitude + ", " + location.FormattedLongitude;
        }
    }
}
