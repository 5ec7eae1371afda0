/*
 * Converts between GeoLocationModel and GeoCoordinate and formats either one as a "latitude,
 * longitude" string, giving an empty string when latitude or longitude is NaN.
 */
using Ralsanex.Fip.Models.GeoLocation;
using Ralsanex.Kernos;

namespace Ralsanex.Fip.Api.Measures
{
    static class GeoLocationExtension
    {
        public static string ToIdentificationString(this GeoLocationModel location)
        {
            if (double.IsNaN(location.Latitude) || double.IsNaN(location.Longitude))
                return string.Empty;
            return location.FormattedLatitude + ", " + location.FormattedLongitude;
        }

        /// <summary>
        /// The NaN check runs before conversion, so an unknown position never reaches formatting.
        /// </summary>
        public static string ToIdentificationString(this GeoCoordinate geoCoordinate)
        {
            if (double.IsNaN(geoCoordinate.Latitude) || double.IsNaN(geoCoordinate.Longitude))
                return string.Empty;
            return ToGeoLocation(geoCoordinate).ToIdentificationString();
        }

        /// <summary>
        /// Zero or negative accuracies and speed become 0. A negative heading becomes 0 and other
        /// headings wrap below 360, so a heading of 370 gives a course of 10.
        /// </summary>
        public static GeoCoordinate ToGeoCoordinate(this GeoLocationModel location)
        {
            return new GeoCoordinate(location.Latitude, location.Longitude, location.Altitude)
            {
                HorizontalAccuracy = location.HorizontalAccuracy <= 0 ? 0 : location.HorizontalAccuracy,
                VerticalAccuracy = location.VerticalAccuracy <= 0 ? 0 : location.VerticalAccuracy,
                Speed = location.Speed <= 0 ? 0 : location.Speed,
                Course = location.Heading < 0 ? 0 : location.Heading % 360
            };
        }

        /// <summary>
        /// Accuracies and course are copied unchanged; only a non-positive speed is set to 0.
        /// </summary>
        public static GeoLocationModel ToGeoLocation(this GeoCoordinate geoCoordinate)
        {
            return new GeoLocationModel(geoCoordinate.Latitude, geoCoordinate.Longitude, geoCoordinate.Altitude)
            {
                HorizontalAccuracy = geoCoordinate.HorizontalAccuracy,
                VerticalAccuracy = geoCoordinate.VerticalAccuracy,
                Speed = geoCoordinate.Speed <= 0 ? 0 : geoCoordinate.Speed,
                Heading = geoCoordinate.Course
            };
        }
    }
}
