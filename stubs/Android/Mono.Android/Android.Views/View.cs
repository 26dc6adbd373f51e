// Stand-in for android.view.View: a view keeps its id, visibility, enabled state, tag and layout parameters, and
// raises Click/LongClick when the device taps it; DescribeState() is what the device's `screen` prints for it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// No layout pass runs here: RequestLayout does nothing and measurement only stores the spec
    /// sizes.
    /// </summary>
    public class View : Java.Lang.Object
    {
        static readonly IReadOnlyDictionary<string, string> NoAttributes = new Dictionary<string, string>();

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public Context Context { get; }

        public int Id { get; set; }

        public virtual ViewStates Visibility { get; set; }

        public virtual bool Enabled { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public IViewParent Parent { get; internal set; }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        // The attributes of the layout XML element the view was inflated from ("android:text", "local:MvxBind" ...).
        public IReadOnlyDictionary<string, string> InflatedAttributes { get; internal set; } = NoAttributes;

        // Set by Activity.RegisterForContextMenu: a long tap opens the activity's context menu for this view.
        internal bool HasContextMenu { get; set; }

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        public virtual bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(LongClick != null);
            LongClick?.Invoke(this, args);
            return args.Handled;
        }

        static int _generatedIds;

        // A new id of its own for a view created in code (named "view<n>" on the device's screen).
        public static int GenerateViewId() => StandIn.Droid.AppResources.Id("id", "view" + ++_generatedIds);

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        // Applies the attributes of the view's layout XML element (their values already resolved).
        internal virtual void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            if (attributes.TryGetValue("android:visibility", out var visibility))
            {
                Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            if (attributes.TryGetValue("android:enabled", out var enabled))
            {
                Enabled = enabled == "true";
            }
        }

        internal void FinishInflate() => OnFinishInflate();

        protected virtual void OnFinishInflate()
        {
        }

        // What the device's `screen` prints after the view's id and type.
        public virtual string DescribeState() => "";

        public int MeasuredWidth { get; private set; }

        public int MeasuredHeight { get; private set; }

        /// <summary>
        /// Android takes Width and Bottom from the last layout pass; here they give the measured
        /// width and height, so Bottom ignores the view's top.
        /// </summary>
        public int Width => MeasuredWidth;

        public int Bottom => MeasuredHeight;

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android's default uses the suggested minimum size under Unspecified; here the spec
            // size is taken in every mode.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void RequestLayout()
        {
        }

        public Graphics.Color BackgroundColor { get; private set; }

        public void SetBackgroundColor(Graphics.Color color)
        {
            BackgroundColor = color;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;

            public static int GetSize(int measureSpec) => measureSpec & 0x3fffffff;
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    /// <summary>
    /// Xamarin also defines AtMost; it is absent here.
    /// </summary>
    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }
}
