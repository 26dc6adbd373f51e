// Stand-in for android.content.ContentResolver: opens the file: and content: uris the device hands the app
// (a content: uri names a file the device shared, by its path).
using System.IO;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public Stream OpenInputStream(Net.Uri uri)
        {
            // Reads the uri's path straight from disk; Android reads a content: uri through its
            // content provider instead.
            return File.OpenRead(uri.Path);
        }

        public string GetType(Net.Uri uri)
        {
            return StandIn.Droid.MimeTypes.ForPath(uri.Path);
        }
    }
}
