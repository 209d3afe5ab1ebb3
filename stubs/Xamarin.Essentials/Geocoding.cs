// Stand-in for Xamarin.Essentials.Geocoding: this machine has no geocoding service, so only an
// address written as coordinates ("lat,lon") is answered; any other is not supported.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public static class Geocoding
    {
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            // Only "lat,lon" with invariant-culture numbers in range gives a location, for example
            // "40.4,-3.7"; the real service also resolves place names.
            var parts = (address ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                && Math.Abs(latitude) <= 90 && Math.Abs(longitude) <= 180)
                return Task.FromResult<IEnumerable<Location>>(new[] { new Location(latitude, longitude) });
            throw new FeatureNotSupportedException("Geocoding is not available on this device.");
        }
    }
}
