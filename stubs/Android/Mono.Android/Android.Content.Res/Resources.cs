// Stand-in for android.content.res.Resources, AssetManager and Configuration: values, colours, dimensions and
// drawables of the app's resources (StandIn.Droid.AppResources) and the files embedded as Assets/<path>.
using System;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using StandIn.Droid;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public string GetString(int id) => AppResources.Value(id);

        public Color GetColor(int id) => Color.ParseColor(AppResources.Value(id));

        public float GetDimension(int id) => AppResources.Dimension(AppResources.Value(id), DisplayMetrics.Density);

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        /// <summary>
        /// Returns a Drawable for any id without checking it, unlike Android, which throws
        /// Resources.NotFoundException for an unknown id.
        /// </summary>
        public Drawable GetDrawable(int id) => new Drawable(id);

        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base("Resource not found: " + name)
            {
            }
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public Stream Open(string fileName)
        {
            return AppResources.Open("Assets/" + fileName) ?? throw new Java.IO.FileNotFoundException(fileName);
        }
    }

    public class Configuration : Java.Lang.Object
    {
    }
}
