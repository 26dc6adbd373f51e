// Stand-in for the Android halves of the Permissions and CurrentActivity plugins.
using Android.App;
using Android.Content.PM;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        // The stand-in's permission requests (CrossPermissions) are answered at once from the device's grants, so no
        // request waits here for the activity's result.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    // The activity in front, as the app's own lifecycle callbacks set it.
    public class CrossCurrentActivity
    {
    }
}
