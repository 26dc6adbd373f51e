// Stand-in for the design library's TabLayout: tabs (text or icon) kept in step with a ViewPager; the device selects
// a tab with `page`.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();
        ViewPager _viewPager;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition { get; private set; }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void SetupWithViewPager(ViewPager viewPager)
        {
            _viewPager = viewPager;
            _tabs.Clear();
            for (var i = 0; i < (viewPager.Adapter?.Count ?? 0); i++)
            {
                _tabs.Add(new Tab(this, i) { Text = viewPager.Adapter.GetPageTitleFormatted(i)?.ToString() });
            }
            SelectedTabPosition = viewPager.CurrentItem;
            // Each call adds one more PageSelected handler and leaves the earlier pager's in
            // place; Android's TabLayout removes its listener from the previous ViewPager when set
            // up again.
            viewPager.PageSelected += position => SelectedTabPosition = position;
        }

        internal void Select(int position)
        {
            SelectedTabPosition = position;
            if (_viewPager != null)
            {
                _viewPager.CurrentItem = position;
            }
        }

        public override string DescribeState()
        {
            return string.Join(" ", _tabs.Select(t => "[" + (t.Text ?? t.Icon?.ToString()) + (t.Position == SelectedTabPosition ? "*" : "") + "]"));
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout _parent;

            internal Tab(TabLayout parent, int position)
            {
                _parent = parent;
                Position = position;
            }

            public int Position { get; }

            public string Text { get; set; }

            public Drawable Icon { get; private set; }

            public Tab SetIcon(int resId)
            {
                Icon = new Drawable(resId);
                return this;
            }

            public void Select()
            {
                _parent.Select(Position);
            }
        }
    }
}
