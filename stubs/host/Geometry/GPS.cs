// Stand-in of the CAD host: GPS_POSITION (latitude and longitude in decimal degrees). Not the host itself; see README.
using System.Globalization;

namespace VectorDraw.Geometry.GPS
{
    public partial class GPS_POSITION
    {
        public GPS_POSITION()
        {
        }
        public GPS_POSITION(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>"latitude,longitude" in invariant culture; FromString reads it back.</summary>
        public override string ToString()
        {
            return Latitude.ToString("R", CultureInfo.InvariantCulture) + "," + Longitude.ToString("R", CultureInfo.InvariantCulture);
        }
        /// <summary>Reads the form ToString writes; false (and unchanged) when it does not parse.</summary>
        public bool FromString(string value)
        {
            string[] parts = (value ?? "").Split(',');
            double lat, lon;
            if (parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                return false;
            Latitude = lat;
            Longitude = lon;
            return true;
        }
    }
}
