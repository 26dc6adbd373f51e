// Stand-in for android.util: display metrics of the stand-in phone, attribute sets read from layout XML, logcat.
namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;

        public int WidthPixels { get; set; } = 720;
    }

    // The attributes of one XML element, keyed by their prefixed name ("android:text", "local:MvxBind").
    public interface IAttributeSet
    {
        int AttributeCount { get; }

        string GetAttributeName(int index);

        string GetAttributeValue(int index);

        string GetAttributeValue(string namespaceUri, string name);
    }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + msg);
            return 0;
        }

        public static int Error(string tag, string format, params object[] args)
        {
            System.Diagnostics.Debug.WriteLine(tag + ": " + string.Format(format, args));
            return 0;
        }
    }
}
