// Stand-in for android.graphics: bitmaps, canvas and typefaces. Nothing is drawn; a bitmap only knows its size.
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return true;
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeResource(Resources res, int id) => new Bitmap(48, 48);
    }

    public class Canvas : Java.Lang.Object
    {
    }

    public class Typeface : Java.Lang.Object
    {
        // Like Android, fails when the app does not ship the font.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            mgr.Open(path).Dispose();
            return new Typeface();
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0,
    }
}
