// Stand-in for android.webkit.WebView: keeps the url or the html it was asked to show; nothing is rendered.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
}
