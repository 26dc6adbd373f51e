// Stand-in for maps-utils' IconGenerator: a marker icon that remembers its text, so the map can name the marker.
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Graphics;

namespace Com.Google.Maps.Android.UI
{
    public class IconGenerator : Java.Lang.Object
    {
        public IconGenerator(Context context)
        {
        }

        public float AnchorU => 0.5f;

        public float AnchorV => 1f;

        public void SetColor(int color)
        {
        }

        public void SetTextAppearance(Context context, int resid)
        {
        }

        public Bitmap MakeIcon(string text) => BitmapDescriptorFactory.Labelled(new Bitmap(12 * (text?.Length ?? 0) + 24, 48), text);
    }
}
