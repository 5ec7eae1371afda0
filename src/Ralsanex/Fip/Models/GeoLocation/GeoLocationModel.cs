/*
 * Location record in which NaN marks an unknown numeric value, DateTime.MinValue an unknown
 * timestamp, and an empty string an unknown address. Empty is one shared default instance created
 * once by the static constructor, and all its properties have public setters. Coordinates are
 * shown with six decimals in the invariant culture plus a hemisphere letter.
 */
using System;
using System.Globalization;

namespace Ralsanex.Fip.Models.GeoLocation
{
    public class GeoLocationModel
    {
        public static GeoLocationModel Empty { get; private set; }
        public DateTime Timestamp { get; set; }
        public double Altitude { get; set; }
        public double Heading { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double VerticalAccuracy { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public string Address { get; set; }

        public string FormattedLatitude
        {
            get
            {
                if (Latitude >= 0)
                {
                    return Latitude.ToString("0.000000", CultureInfo.InvariantCulture) + " N";
                }
                
                // The minus sign is removed after formatting because the S suffix already carries
                // the sign. For example, -45.5 becomes "-45.500000 S", then "45.500000 S". Zero
                // counts as N.
                return (Latitude.ToString("0.000000", CultureInfo.InvariantCulture) + " S").Replace("-", string.Empty);
            }
        }

        public string FormattedLongitude
        {
            get
            {
                if (Longitude >= 0)
                {
                    return Longitude.ToString("0.000000", CultureInfo.InvariantCulture) + " E";
                }

                // The same sign handling applies here with a W suffix. Zero counts as E.
                return (Longitude.ToString("0.000000", CultureInfo.InvariantCulture) + " W").Replace("-", string.Empty);
            }
        }

        static GeoLocationModel()
        {
            Empty = new GeoLocationModel();
        }

        public GeoLocationModel()
        {
            Timestamp = DateTime.MinValue;
            Altitude = double.NaN;
            HorizontalAccuracy = double.NaN;
            VerticalAccuracy = double.NaN;
            Latitude = double.NaN;
            Longitude = double.NaN;
            Speed = double.NaN;
            Address = string.Empty;
        }

        public GeoLocationModel(double latitude, double longitude, double altitude) : this()
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        /// <summary>
        /// True when either coordinate is unknown; altitude and the other values are not checked.
        /// </summary>
        public bool IsNan()
        {
            return double.IsNaN(Latitude) || double.IsNaN(Longitude);
        }

        public bool HasAddress()
        {
            return Address.Length > 0;
        }
    }
}
