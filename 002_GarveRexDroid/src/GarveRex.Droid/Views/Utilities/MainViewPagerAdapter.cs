/*
 * Builds each tab's fragment on demand and picks its icon. GetItem takes the fragment info at the
 * pager position, instantiates its fragment type by the Java name the base class derives, and
 * gives the new fragment the info's view model. GetTabIcon reads one of two icon arrays at that
 * same position.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using MvvmCross.Droid.Support.V4;

namespace GarveRex.Droid.Views.Utilities
{
    // The main screen's tabs: home, diary, stats and gear, each a fragment over its part of the main view model.
    public class MainViewPagerAdapter : MvxViewPagerFragmentAdapter
    {
        /// <summary>
        /// Both arrays are indexed by pager position with home first, and a position past the
        /// fourth tab throws.
        /// </summary>
        private static readonly int[] TabIcons = { Resource.Drawable.ic_tab_home, Resource.Drawable.ic_tab_diary, Resource.Drawable.ic_tab_stats, Resource.Drawable.ic_tab_gear };
        private static readonly int[] SelectedTabIcons = { Resource.Drawable.ic_tab_home_selected, Resource.Drawable.ic_tab_diary_selected, Resource.Drawable.ic_tab_stats_selected, Resource.Drawable.ic_tab_gear_selected };

        public MainViewPagerAdapter(Context context, FragmentManager fragmentManager, List<FragmentInfo> fragments)
            : base(context, fragmentManager, fragments)
        {
        }

        public override Fragment GetItem(int position)
        {
            // Every info must be a MainPageFragmentInfo, or this cast throws.
            var info = (MainPageFragmentInfo)Fragments.ElementAt(position);

            var fragment = Fragment.Instantiate(Context, FragmentJavaName(info.FragmentType));
            ((MvxFragment)fragment).ViewModel = info.ViewModel;

            return fragment;
        }

        public int GetTabIcon(int position, bool selected)
        {
            return selected ? SelectedTabIcons[position] : TabIcons[position];
        }
    }
}
