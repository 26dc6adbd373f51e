// Stand-in for the support library's ContextCompat, ResourcesCompat and FileProvider.
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    public class FileProvider : Java.Lang.Object
    {
        // A content: uri for a file of the app; its path is the file's path, so ContentResolver opens the file.
        public static Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return Net.Uri.Parse("content://" + authority + file.AbsolutePath);
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Resources res, int id, Java.Lang.Object theme) => res.GetDrawable(id);
    }
}
