/*
 * Converts between the app's GeoLocationModel and the Xamarin.Essentials Location in both
 * directions.
 */
using Ralsanex.Fip.Models.GeoLocation;
using Xamarin.Essentials;

namespace FipMobile.Services.GeoLocation
{
    internal static class GeolocationModelExtension
    {
        public static GeoLocationModel ToGeoLocationModel(this Location location)
        {
            // A null location maps to GeoLocationModel.Empty, and missing optional readings become
            // 0. The single Accuracy value fills both horizontal and vertical accuracy, and Course
            // becomes Heading.
            return location == null
                ? GeoLocationModel.Empty
                : new GeoLocationModel
                {
                    Latitude = location.Latitude,
                    Longitude = location.Longitude,
                    Altitude = location.Altitude ?? 0,
                    HorizontalAccuracy = location.Accuracy ?? 0,
                    VerticalAccuracy = location.Accuracy ?? 0,
                    Speed = location.Speed ?? 0,
                    Heading = location.Course ?? 0
                };
        }
        
        public static Location ToLocation(this GeoLocationModel geoLocationModel)
        {
            // VerticalAccuracy is not carried back, because Location has only one Accuracy, which
            // takes the horizontal value.
            return new Location
            {
                Latitude = geoLocationModel.Latitude,
                Longitude = geoLocationModel.Longitude,
                Altitude = geoLocationModel.Altitude,
                Accuracy = geoLocationModel.HorizontalAccuracy,
                Speed = geoLocationModel.Speed,
                Course = geoLocationModel.Heading
            };
        }
    }
}
