/*
 * Builds a Xamarin.Essentials Location from latitude and longitude only; altitude, accuracy, speed
 * and heading are dropped.
 */
using Ralsanex.Fip.Models.GeoLocation;
using Xamarin.Essentials;

namespace FipMobile.Services.GeoLocation
{
    internal static class XamarinMapsGeolocationExtension
    {
        public static Location ToMapsPosition(this GeoLocationModel geoLocationModel)
        {
            return new Location(geoLocationModel.Latitude, geoLocationModel.Longitude);
        }
    }
}
