// Stand-in for Xam.Plugin.Connectivity: connected unless the device's "offline" setting is "1".
using Android.StandIn;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected => !DeviceState.IsOffline;
    }
}
