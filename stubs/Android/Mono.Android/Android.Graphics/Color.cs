// Stand-in for Xamarin.Android's Android.Graphics.Color: an ARGB colour value that converts to and from the int
// Android passes around.
using System;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>
    /// Wraps an ARGB int; unlike Android's parseColor, ParseColor here also accepts three- and
    /// four-digit hex but throws on colour names such as "red".
    /// </summary>
    public struct Color
    {
        readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b) : this(r, g, b, 255)
        {
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xff000000));
        // "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#"))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }
            var hex = colorString.Substring(1);
            if (hex.Length <= 4)
            {
                hex = string.Concat(System.Linq.Enumerable.Select(hex, c => new string(c, 2)));
            }
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(unchecked((int)(hex.Length == 6 ? value | 0xff000000 : value)));
        }

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + _argb.ToString("x8");
    }
}
