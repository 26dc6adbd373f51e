/*
 * View pager that makes its height match its tallest child instead of taking the height it is
 * given.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views.Utilities
{
    [Register("garverex.droid.views.utilities.ExtendedViewPager")]
    public class ExtendedViewPager : ViewPager
    {
        int _maxHeight;

        public ExtendedViewPager(Context context) : base(context) {}

        public ExtendedViewPager(Context context, IAttributeSet attribs) : base(context, attribs) {}

        /// <summary>
        /// Each child is measured with the given width and no limit on height, and the largest
        /// height becomes an exact height for the pager. Example: children 120 and 300 pixels tall
        /// give a pager 300 pixels tall, and no children give 0.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            _maxHeight = 0;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                child.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                int h = child.MeasuredHeight;
                if (h > _maxHeight)
                    _maxHeight = h;
            }

            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(_maxHeight, MeasureSpecMode.Exactly);

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
