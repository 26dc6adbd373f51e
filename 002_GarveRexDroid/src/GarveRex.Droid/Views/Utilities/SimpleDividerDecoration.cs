/*
 * Draws a divider drawable under each visible child of a RecyclerView, spanning the list's width
 * inside its padding, on top of the children.
 */
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;

namespace GarveRex.Droid.Views.Utilities
{
    public class SimpleDividerDecoration : RecyclerView.ItemDecoration
    {
        private Android.Graphics.Drawables.Drawable _divider;

        public SimpleDividerDecoration(Android.Content.Context context)
        {
            _divider = ContextCompat.GetDrawable(context, Resource.Drawable.divider);
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;

            var childCount = parent.ChildCount;
            for (var i = 0; i < childCount; i++)
            {
                var child = parent.GetChildAt(i);

                var layoutParams = (RecyclerView.LayoutParams)child.LayoutParameters;
                // The divider starts below the child's bottom margin and is as tall as the
                // drawable. With a child bottom of 200, a margin of 8 and a drawable height of 2,
                // it covers 208 to 210.
                var top = child.Bottom + layoutParams.BottomMargin;
                var bottom = top + _divider.IntrinsicHeight;

                _divider.SetBounds(left, top, right, bottom);
                _divider.Draw(c);
            }
        }
    }
}
