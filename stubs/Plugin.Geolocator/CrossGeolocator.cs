// Stand-in for Xam.Plugin.Geolocator: the position is the device's "gps" setting ("lat,lon").
// Without it the call fails as the plugin does, with "PositionUnavailable" in the message;
// a refused "location" permission fails with "Unauthorized".
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();
    }

    public class GeolocatorImplementation
    {
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            if (!DeviceState.Grants("location"))
                throw new Exception("A geolocation error occured: Unauthorized");
            var gps = DeviceState.Get("gps")?.Split(',');
            if (gps == null || gps.Length != 2)
                throw new Exception("A geolocation error occured: PositionUnavailable");
            return Task.FromResult(new Position(
                double.Parse(gps[0], CultureInfo.InvariantCulture), double.Parse(gps[1], CultureInfo.InvariantCulture)));
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
