/*
 * Defines a view whose layout width is set from code through CustomWidth. Setting CustomWidth
 * stores the value, writes it truncated to whole pixels into the current layout parameters and
 * assigns them again. The LayoutParameters setter stamps the stored width onto any parameters
 * assigned to it.
 */
using System;
using Android.Views;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace GarveRex.Droid.Views.Utilities
{
    [Register("garverex.droid.views.utilities.CustomView")]
    public class CustomView : View
    {
        #region Public Properties

        private double _customWidth;
        public double CustomWidth
        {
            get { return _customWidth; }
            set
            {
                _customWidth = value;

                // Before the view has layout parameters only the field changes, and the width is
                // applied once parameters are assigned.
                var parms = LayoutParameters;
                if (parms != null)
                    parms.Width = (int)_customWidth;
                LayoutParameters = parms;
            }
        }
        public override ViewGroup.LayoutParams LayoutParameters
        {
            get { return base.LayoutParameters; }
            set
            {
                // A null value is ignored and the existing parameters stay. Until CustomWidth is
                // set the stored width is 0, so any parameters assigned before then get width 0.
                if (value != null)
                {
                    value.Width = (int)_customWidth;
                    base.LayoutParameters = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java instance.
        /// </summary>
        public CustomView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public CustomView(Context context)
            : base(context)
        {
        }

        public CustomView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public CustomView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public CustomView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
    }
}
