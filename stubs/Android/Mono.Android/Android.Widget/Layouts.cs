// Stand-in for android.widget's layouts (they arrange nothing here, they only hold their children) and RadioGroup,
// which keeps one of its radio buttons checked.
using System;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Each layout only adds its own LayoutParams type to ViewGroup's child bookkeeping. RadioGroup
    /// gives each added RadioButton an id and hooks its CheckedChange, so checking a button goes
    /// through Check, which sets every radio child to match the id.
    /// </summary>
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Both sizes come out as WrapContent and attrs is ignored, unlike Android, which reads
            /// width, height, weight and gravity from the attributes.
            /// </summary>
            public LayoutParams(Context context, IAttributeSet attrs) : base(WrapContent, WrapContent)
            {
            }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (child is RadioButton button)
            {
                button.Id = button.Id == 0 ? GenerateViewId() : button.Id;
                button.CheckedChange += (sender, e) =>
                {
                    if (e.IsChecked)
                    {
                        Check(button.Id);
                    }
                };
                if (button.Checked)
                {
                    Check(button.Id);
                }
            }
        }

        public void Check(int id)
        {
            if (id == CheckedRadioButtonId)
            {
                return;
            }
            CheckedRadioButtonId = id;
            foreach (var button in Children.OfType<RadioButton>())
            {
                button.Checked = button.Id == id;
            }
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public void ClearCheck()
        {
            Check(-1);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }

        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }
        }
    }
}
