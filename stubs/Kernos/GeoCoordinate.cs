// Stand-in for the maker's Kernos measure file model (Ralsanex.Kernos), written from the program's callers.
namespace Ralsanex.Kernos
{
    /// <summary>
    /// Geographic position stored with a measure.
    /// </summary>
    public class GeoCoordinate
    {
        public GeoCoordinate()
            : this(double.NaN, double.NaN, double.NaN)
        {
        }

        public GeoCoordinate(double latitude, double longitude, double altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        public double HorizontalAccuracy { get; set; }

        public double VerticalAccuracy { get; set; }

        public double Speed { get; set; }

        public double Course { get; set; }
    }
}
