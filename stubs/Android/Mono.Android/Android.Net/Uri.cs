// Stand-in for android.net.Uri: a parsed uri (file:, content:, http: ...).
namespace Android.Net
{
    /// <summary>
    /// Parse throws on relative strings, which Android's Uri.parse accepts.
    /// </summary>
    public class Uri : Java.Lang.Object, OS.IParcelable
    {
        readonly System.Uri _uri;

        Uri(System.Uri uri)
        {
            _uri = uri;
        }

        public static Uri Parse(string uriString) => new Uri(new System.Uri(uriString));

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath));

        public string Scheme => _uri.Scheme;

        public string Host => _uri.Host;

        public string Path => System.Uri.UnescapeDataString(_uri.AbsolutePath);

        public override string ToString() => _uri.ToString();
    }
}
