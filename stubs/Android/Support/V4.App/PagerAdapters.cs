// Stand-in for the support library's fragment pager adapters: each page is a fragment added to the pager's container
// through the fragment manager; the state adapter removes pages that leave the offscreen limit, the other keeps them.
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.App
{
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager _fragmentManager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + position;
            var fragment = _fragmentManager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                _fragmentManager.BeginTransaction().Add(container.Id, fragment, tag).Commit();
            }
            return fragment;
        }
    }
}
