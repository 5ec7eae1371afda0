/*
 * Fills a location's Address by reverse geocoding its coordinates with Xamarin.Essentials, and
 * returns the same model instance it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ralsanex.Fip.Models.GeoLocation;
using Xamarin.Essentials;

namespace FipMobile.Services.GeoLocation
{
    internal class LocationService
    {
        public async Task<GeoLocationModel> BindAddressWithLocation(GeoLocationModel locationModel)
        {
            // NaN coordinates skip the lookup and return the model unchanged.
            if (double.IsNaN(locationModel.Latitude) || double.IsNaN(locationModel.Longitude))
                return locationModel;

            try
            {
                IEnumerable<Placemark> p = await Geocoding.GetPlacemarksAsync(locationModel.ToMapsPosition());
                var placemarks = p as Placemark[] ?? p.ToArray();
                if (placemarks.Any())
                {
                    var placemark = placemarks.First();
                    var page = " ";
                    // Only the first placemark is used. Its parts are joined with single spaces in
                    // the order feature, street, admin area, locality, postal code, country. A
                    // missing part adds an empty string but keeps its space.
                    var addressString = placemark.FeatureName + page;
                    addressString += placemark.Thoroughfare + page;
                    addressString += placemark.AdminArea + page;
                    addressString += placemark.Locality + page;
                    addressString += placemark.PostalCode + page;
                    addressString += placemark.CountryName;

                    locationModel.Address = addressString;
                }
            }
            catch (Exception)
            {
                /* No geo-position found .Address is left empty */
            }
            return locationModel;
        }
    }
}
