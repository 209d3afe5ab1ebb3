// Stand-in for Syncfusion.Licensing's SyncfusionLicenseProvider: it only keeps the key it is given.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string Key { get; private set; }

        public static void RegisterLicense(string licenseKey) => Key = licenseKey;
    }
}
