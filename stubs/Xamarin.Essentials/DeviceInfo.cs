// Stand-in for Xamarin.Essentials DeviceInfo, DeviceDisplay and VersionTracking: the facts of the
// stand-in phone (an Android 11 phone of 1080x2340 pixels) and the app's own assembly version.
using System.Reflection;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.name == right.name;
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && other.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.name == right.name;
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DeviceIdiom other && other.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// These are fixed values, where the real DeviceInfo reports the running device's platform,
        /// idiom, maker, model and OS version.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
        public static string Manufacturer => "Android";
        public static string Model => "Dispositivo de prueba";
        public static string VersionString => "11";
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// This display is fixed, where the real MainDisplayInfo reports the actual screen and also
        /// carries orientation, rotation and refresh rate.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public static class VersionTracking
    {
        // Android's versionName and versionCode, taken from the assembly that holds the App class.
        static System.Version Version => (Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName().Version;

        public static string CurrentVersion => Version.Major + "." + Version.Minor;
        public static string CurrentBuild => System.Math.Max(Version.Build, 0).ToString();
    }
}
