/*
 * Pager adapter that creates each page's fragment from a SplitFragmentInfo and gives it that
 * entry's split as its data context.
 */
using Android.Content;
using Android.Support.V4.App;
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model;

namespace GarveRex.Droid.Views.Utilities
{
    public class SplitTabPagerAdapter : MvxViewPagerFragmentAdapter
    {
        public SplitTabPagerAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
            : base(context, fragmentManager, fragments)
        {
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // Every entry must be a SplitFragmentInfo and its fragment type an MvxFragment, or the
            // casts throw. A new fragment is created on each call.
            var info = (SplitFragmentInfo)Fragments.ElementAt(position);

            var fragmentJavaName = FragmentJavaName(info.FragmentType);
            var fragment = Android.Support.V4.App.Fragment.Instantiate(Context, fragmentJavaName);
            ((MvvmCross.Droid.Support.V4.MvxFragment)fragment).DataContext = info.Split;

            return fragment;
        }
    }
}
