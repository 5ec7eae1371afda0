// Stand-in for Xamarin.Essentials (Location, Geolocation, Geocoding, Map), written from the program's callers. The phone's GPS is the
// FIPMOBILE_PHONE_POSITION setting ("latitude,longitude" in degrees), unless a host or test sets Geolocation.CurrentLocation; addresses are
// found among the places of Placemarks.tsv (embedded); the map opens in another app as a VIEW intent of a geo: address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class Location
    {
        private const double EarthRadiusKm = 6371.0;

        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public Location(double latitude, double longitude, double altitude) : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public Location(Location point) : this(point.Latitude, point.Longitude)
        {
            Altitude = point.Altitude;
            Accuracy = point.Accuracy;
            Speed = point.Speed;
            Course = point.Course;
            Timestamp = point.Timestamp;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public double? Speed { get; set; }
        public double? Course { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>Great-circle distance between two points.</summary>
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            double lat1 = ToRadians(locationStart.Latitude);
            double lat2 = ToRadians(locationEnd.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return units == DistanceUnits.Kilometers ? km : km / 1.609344;
        }

        public double CalculateDistance(Location locationEnd, DistanceUnits units)
        {
            return CalculateDistance(this, locationEnd, units);
        }

        public override string ToString()
        {
            return $"Latitude: {Latitude}, Longitude: {Longitude}, Altitude: {Altitude}";
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
            Timeout = TimeSpan.Zero;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy) : this()
        {
            DesiredAccuracy = accuracy;
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public TimeSpan Timeout { get; set; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    /// <summary>The phone's position: what the host last set, else the FIPMOBILE_PHONE_POSITION setting, or null when there is no fix.
    /// Without the location permission there is none: PermissionException.</summary>
    public static class Geolocation
    {
        public static Location CurrentLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            var context = Android.App.Application.Context;
            if (context.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted
                && context.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted)
            {
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            }

            // The result is a copy, so changing it leaves CurrentLocation as it was; a setting
            // that is not exactly two comma-separated invariant-culture numbers, such as
            // "52.5;13.4", gives null rather than a position.
            var location = CurrentLocation ?? FromSetting(Environment.GetEnvironmentVariable("FIPMOBILE_PHONE_POSITION"));
            return Task.FromResult(location == null ? null : new Location(location));
        }

        private static Location FromSetting(string setting)
        {
            var parts = (setting ?? string.Empty).Split(',');
            return parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                ? new Location(latitude, longitude)
                : null;
        }

        public static Task<Location> GetLocationAsync()
        {
            return GetLocationAsync(new GeolocationRequest());
        }

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            return GetLocationAsync(request, CancellationToken.None);
        }

        /// <summary>
        /// The request's accuracy and timeout are ignored and no new fix is taken: this returns the
        /// last known position, whereas Xamarin.Essentials asks the device for a current position
        /// and waits up to the timeout.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            return GetLastKnownLocationAsync();
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string CountryName { get; set; }
        public string FeatureName { get; set; }
        public string PostalCode { get; set; }
        public string Thoroughfare { get; set; }
        public string Locality { get; set; }
        public string AdminArea { get; set; }
    }

    /// <summary>Address lookup among known places (no network geocoder here): those of Placemarks.tsv, a place within 100 m answers.</summary>
    public static class Geocoding
    {
        public static List<Placemark> KnownPlacemarks { get; } = Load();

        /// <summary>The places of Placemarks.tsv: latitude, longitude, number, street, city, region, postal code, country, tab separated ('#' starts a comment line).</summary>
        private static List<Placemark> Load()
        {
            using (var reader = new StreamReader(typeof(Geocoding).Assembly.GetManifestResourceStream("Xamarin.Essentials.Placemarks.tsv")))
            {
                return reader.ReadToEnd().Split('\n').Where(x => !x.StartsWith("#")).Select(x => x.TrimEnd('\r').Split('\t')).Where(x => x.Length == 8).Select(x => new Placemark
                {
                    Location = new Location(double.Parse(x[0], CultureInfo.InvariantCulture), double.Parse(x[1], CultureInfo.InvariantCulture)),
                    FeatureName = x[2],
                    Thoroughfare = x[3],
                    Locality = x[4],
                    AdminArea = x[5],
                    PostalCode = x[6],
                    CountryName = x[7]
                }).ToList();
            }
        }

        /// <summary>
        /// A null location is not rejected up front, unlike Xamarin.Essentials, which throws
        /// ArgumentNullException; here it fails only inside CalculateDistance, and with no known
        /// places it gives an empty list.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            var found = new List<Placemark>();
            foreach (Placemark placemark in KnownPlacemarks)
            {
                if (placemark.Location != null && Location.CalculateDistance(placemark.Location, location, DistanceUnits.Kilometers) < 0.1)
                {
                    found.Add(placemark);
                }
            }
            return Task.FromResult<IEnumerable<Placemark>>(found);
        }

        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            return GetPlacemarksAsync(new Location(latitude, longitude));
        }
    }

    public enum NavigationMode
    {
        None,
        Default,
        Bicycling,
        Driving,
        Transit,
        Walking
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>Opens the maps app: a VIEW intent of the place's geo: address, started from the application's context.</summary>
    public static class Map
    {
        public static Task OpenAsync(Location location)
        {
            return OpenAsync(location, new MapLaunchOptions());
        }

        /// <summary>
        /// NavigationMode is ignored, so the geo: address only shows the place; Xamarin.Essentials
        /// on Android starts navigation for any mode other than None.
        /// </summary>
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            var place = location.Latitude.ToString(CultureInfo.InvariantCulture) + "," + location.Longitude.ToString(CultureInfo.InvariantCulture);
            var name = string.IsNullOrEmpty(options?.Name) ? string.Empty : "(" + Uri.EscapeDataString(options.Name) + ")";
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse("geo:" + place + "?q=" + place + name));
            Android.App.Application.Context.StartActivity(intent.AddFlags(Android.Content.ActivityFlags.NewTask));
            return Task.CompletedTask;
        }

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            return OpenAsync(new Location(latitude, longitude), options);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException()
        {
        }

        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
