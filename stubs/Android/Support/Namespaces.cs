// Stand-in for support-library types the app imports or aliases without calling them: DrawerToggle, and
// NestedScrollView (a plain scroll container for layouts).
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
