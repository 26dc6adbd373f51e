// Stand-in for android.view.LayoutInflater: builds views from the app's layout XML (StandIn.Droid.Inflation).
using Android.Content;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>
        /// Makes a new inflater on every call, where Android returns the context's own inflater
        /// service.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return StandIn.Droid.Inflation.Inflate(Context, StandIn.Droid.AppResources.Xml(resource), root, attachToRoot);
        }
    }
}
