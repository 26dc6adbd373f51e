/*
 * Checks location or storage permission through the Permissions plugin and asks the user for it
 * when it is not already granted. Each method returns true only for a Granted status. Any
 * exception is passed to Globals.FireLogExceptionEvent and reported as false. A refused location
 * request also shows a popup through an IPopupService resolved from MvvmCross.
 */
using System;
using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Utilities
{
    public class Permissions
    {
        public static async Task<bool> IsLocationPermissionGranted()
        {
            try
            {
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (permissionStatus != PermissionStatus.Granted)
                {
                    // Requesting shows the platform prompt, and the returned dictionary is indexed
                    // by the permission that was requested.
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Location });
                    permissionStatus = result[Permission.Location];
                }
                if (permissionStatus == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (permissionStatus != PermissionStatus.Unknown) //Dialog is not asked on Android but Settings are not intialized at start up.
                {
                    // The popup is shown for statuses such as Denied. The method still returns
                    // false, so the caller must not start the run.
                    Mvx.Resolve<IPopupService>().ShowPopup("Location", "To start a run, GarveRex requires access to your Location.", "OK", null, false);
                }
            }
            catch(Exception exception)
            {
                Globals.FireLogExceptionEvent(exception);
            }
            return false;
        }

        public static async Task<bool> IsExternalStoragePermissionGranted()
        {
            try
            {
                var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (permissionStatus != PermissionStatus.Granted)
                {
                    var result = await CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Storage });
                    // No popup is shown on refusal here; the caller only receives false.
                    permissionStatus = result[Permission.Storage];
                }
                if (permissionStatus == PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Globals.FireLogExceptionEvent(exception);
            }
            return false;
        }
    }
}
