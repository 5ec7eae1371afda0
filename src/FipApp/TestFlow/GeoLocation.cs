/*
 * Holds one position fix as plain settable values: latitude, longitude, altitude, heading, speed,
 * satellite count, and horizontal and vertical accuracy.
 */
namespace FipApp.TestFlow
{
    class GeoLocation
    {
        public double Altitude { get; set; }
        public double Heading { get; set; }
        public double HorizontalAccuracy { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int SatelliteCount { get; set; }
        public double Speed { get; set; }
        public double VerticalAccuracy { get; set; }
    }
}
