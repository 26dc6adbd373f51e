// Stand-in for android.webkit.WebView: keeps the url or the html it was asked to show; nothing is rendered.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Url { get; private set; }

        public string Data { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Data = null;
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Url = null;
            Data = data;
        }

        public override string DescribeState() => Url ?? (Data == null ? "" : "html (" + Data.Length + " chars)");
    }
}
