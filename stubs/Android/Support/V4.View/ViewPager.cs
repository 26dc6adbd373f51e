// Stand-in for the support library's ViewPager and PagerAdapter: the pager instantiates, through its adapter, the
// pages within OffscreenPageLimit of the current one and tells its listeners when the current page changes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;
using StandIn.Droid;

namespace Android.Support.V4.View
{
    public class ViewPager : ViewGroup
    {
        readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        PagerAdapter _adapter;
        int _current;
        int _offscreenPageLimit = 1;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal event Action<int> PageSelected;

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                foreach (var position in _pages.Keys.ToArray())
                {
                    Destroy(position);
                }
                _adapter = value;
                _current = 0;
                if (value != null)
                {
                    value.Pager = this;
                }
                Populate();
            }
        }

        public int OffscreenPageLimit
        {
            get { return _offscreenPageLimit; }
            set
            {
                _offscreenPageLimit = System.Math.Max(1, value);
                Populate();
            }
        }

        public int CurrentItem
        {
            get { return _current; }
            set { SetCurrentItem(value, true); }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null)
            {
                return;
            }
            item = System.Math.Max(0, System.Math.Min(_adapter.Count - 1, item));
            if (item == _current)
            {
                return;
            }
            _current = item;
            Populate();
            // Listeners hear only OnPageSelected; OnPageScrolled and OnPageScrollStateChanged,
            // which Android's ViewPager calls as pages move, never fire here.
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnPageSelected(item);
            }
            PageSelected?.Invoke(item);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            _listeners.Add(listener);
        }

        // The view of the page on show (a fragment's view, or the page itself if it is a view).
        internal Views.View CurrentPageView
        {
            get
            {
                _pages.TryGetValue(_current, out var page);
                return page as Views.View ?? (page as FragmentCore)?.View;
            }
        }

        internal void Populate()
        {
            if (_adapter == null)
            {
                return;
            }
            var count = _adapter.Count;
            foreach (var position in _pages.Keys.Where(p => p >= count || System.Math.Abs(p - _current) > _offscreenPageLimit).ToArray())
            {
                Destroy(position);
            }
            for (var position = System.Math.Max(0, _current - _offscreenPageLimit); position <= System.Math.Min(count - 1, _current + _offscreenPageLimit); position++)
            {
                if (!_pages.ContainsKey(position))
                {
                    // Pages are instantiated one at a time with no StartUpdate, FinishUpdate or
                    // SetPrimaryItem around them, calls that Android's ViewPager makes and its
                    // PagerAdapter defines.
                    _pages[position] = _adapter.InstantiateItem(this, position);
                }
            }
        }

        void Destroy(int position)
        {
            _adapter.DestroyItem(this, position, _pages[position]);
            _pages.Remove(position);
        }

        public override string DescribeState() => _adapter == null ? "" : "page " + (_current + 1) + "/" + _adapter.Count;

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager { get; set; }

        public abstract int Count { get; }

        public virtual ICharSequence GetPageTitleFormatted(int position) => null;

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException();

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }
    }

    public class ActionProvider : Java.Lang.Object
    {
        public ActionProvider(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public virtual bool OnPerformDefaultAction() => false;
    }

    public static class MenuItemCompat
    {
        public static ActionProvider GetActionProvider(IMenuItem item) => ((MenuItem)item).ActionProvider as ActionProvider;
    }
}
