// Stand-in for Xamarin.Essentials.Permissions: the device grants a permission unless its "deny"
// setting names it (camera, photos, storage).
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            readonly string name;

            protected BasePermission(string name)
            {
                this.name = name;
            }

            public Task<PermissionStatus> CheckStatusAsync()
                => Task.FromResult(DeviceState.Grants(name) ? PermissionStatus.Granted : PermissionStatus.Denied);

            /// <summary>
            /// Unlike the real call, no prompt is shown, and the same status as CheckStatusAsync is
            /// returned.
            /// </summary>
            public Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class Camera : BasePermission
        {
            public Camera() : base("camera") { }
        }

        public class Photos : BasePermission
        {
            public Photos() : base("photos") { }
        }

        public class StorageRead : BasePermission
        {
            public StorageRead() : base("storage") { }
        }
    }
}
