// Stand-in for Plugin.Permissions: a permission is granted unless the device's "deny" setting names
// it (StoragePermission and Permission.Storage are "storage"); a refused one stays refused when asked.
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : new() => Task.FromResult(Status(Name<T>()));

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : new() => Task.FromResult(Status(Name<T>()));

        // Android asks for a rationale once the user has refused the permission.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(!DeviceState.Grants(permission.ToString()));

        static string Name<T>() => typeof(T).Name.Replace("Permission", "");

        static PermissionStatus Status(string name) => DeviceState.Grants(name) ? PermissionStatus.Granted : PermissionStatus.Denied;
    }

    public class StoragePermission
    {
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Storage
    }

    public enum PermissionStatus
    {
        Denied, Granted, Unknown
    }
}
