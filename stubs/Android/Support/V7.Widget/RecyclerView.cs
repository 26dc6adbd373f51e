// Stand-in for RecyclerView: it asks its adapter for every item (OnCreateViewHolder, OnBindViewHolder), without
// recycling, so each item's view is there to print and tap; the adapter's change notifications rebuild the items.
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
    public class RecyclerView : ViewGroup
    {
        readonly System.Collections.Generic.List<ViewHolder> _holders = new System.Collections.Generic.List<ViewHolder>();
        Adapter _adapter;
        LayoutManager _layoutManager;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.Changed -= Refresh;
            }
            _adapter = adapter;
            if (adapter != null)
            {
                adapter.Changed += Refresh;
            }
            Refresh();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            // The layout manager is only kept here; the real RecyclerView has it measure and
            // position the children.
            _layoutManager = layout;
        }

        /// <summary>
        /// Ignored in this stub; the real RecyclerView draws each decoration with its items and
        /// lets it add offsets around them.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        internal void Refresh()
        {
            foreach (var holder in _holders)
            {
                _adapter?.OnViewRecycled(holder);
            }
            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null)
            {
                return;
            }
            for (var position = 0; position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position);
                AddView(holder.ItemView);
                _holders.Add(holder);
                _adapter.OnViewAttachedToWindow(holder);
            }
        }

        public override void AddView(View child, int index)
        {
            if (!(child.LayoutParameters is LayoutParams))
            {
                child.LayoutParameters = new LayoutParams(child.LayoutParameters?.Width ?? LayoutParams.MatchParent, child.LayoutParameters?.Height ?? LayoutParams.WrapContent);
            }
            base.AddView(child, index);
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public override string DescribeState() => ChildCount + " items";

        public abstract class Adapter : Java.Lang.Object
        {
            internal event System.Action Changed;

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            /// <summary>
            /// Rebuilds every item at once, inside this call, while the real adapter only marks its
            /// data changed and the list rebinds on its next layout pass.
            /// </summary>
            public void NotifyDataSetChanged() => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }

            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }
}
