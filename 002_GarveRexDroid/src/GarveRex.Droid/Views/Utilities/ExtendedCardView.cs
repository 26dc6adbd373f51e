/*
 * Card view with a write-only CardBackgroundColor property that passes an int colour to
 * SetCardBackgroundColor, so the colour can be assigned like an ordinary property.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;

namespace GarveRex.Droid.Views.Utilities
{
    [Register("garverex.droid.views.utilities.ExtendedCardView")]
    public class ExtendedCardView : CardView
    {
        /// <summary>
        /// There is no getter, so the current colour cannot be read back through this property.
        /// </summary>
        public int CardBackgroundColor
        {
            set { SetCardBackgroundColor(value); }
        }

        public ExtendedCardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ExtendedCardView(Context context) : base(context)
        {
        }

        public ExtendedCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ExtendedCardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}
