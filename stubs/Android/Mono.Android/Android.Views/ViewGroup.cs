// Stand-in for android.view.ViewGroup and its layout parameters: a view holding child views in order.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using StandIn.Droid;

namespace Android.Views
{
    /// <summary>
    /// No layout pass places the children; the group only keeps them in order with their layout
    /// params and parent links.
    /// </summary>
    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ViewGroup(System.IntPtr javaReference, Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal IReadOnlyList<View> Children => _children;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        /// <summary>
        /// Android throws IllegalStateException when the child already has a parent; here the child
        /// is taken from its old parent and moved.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            child.LayoutParameters = child.LayoutParameters ?? GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            (child.Parent as ViewGroup)?.RemoveView(child);
            // Android throws for an index past the end; here any index below zero or above the
            // count appends.
            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child, -1);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToArray())
            {
                RemoveView(child);
            }
        }

        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal LayoutParams GenerateLayoutParams(IReadOnlyDictionary<string, string> attributes)
        {
            return GenerateLayoutParams(Size(attributes, "android:layout_width"), Size(attributes, "android:layout_height"));
        }

        static int Size(IReadOnlyDictionary<string, string> attributes, string name)
        {
            if (!attributes.TryGetValue(name, out var size) || size == "wrap_content")
            {
                return LayoutParams.WrapContent;
            }
            if (size == "match_parent" || size == "fill_parent")
            {
                return LayoutParams.MatchParent;
            }
            return (int)AppResources.Dimension(AppResources.Resolve(size), Content.Res.Resources.Instance.DisplayMetrics.Density);
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
