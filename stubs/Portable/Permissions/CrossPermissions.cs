// Stand-in for the Permissions plugin (Plugin.Permissions): the permissions the user granted on the phone.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using StandIn;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();

        class PermissionsImplementation : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(StatusOf(permission));
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                return Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));
            }

            static PermissionStatus StatusOf(Permission permission)
            {
                // The status comes from a fixed list rather than the phone: any permission not
                // listed is Granted, Unknown never comes back, and requesting never prompts the
                // user, unlike the plugin.
                return Device.DeniedPermissions.Contains(permission.ToString()) ? PermissionStatus.Denied : PermissionStatus.Granted;
            }
        }
    }
}
