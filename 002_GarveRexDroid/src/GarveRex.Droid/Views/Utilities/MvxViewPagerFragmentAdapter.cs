/*
 * Keeps the context and fragment infos for subclasses, which build the fragments. The page count
 * and titles are read from the infos by position on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V4.App;
using Java.Lang;

namespace GarveRex.Droid.Views.Utilities
{
    // A pager adapter over a list of fragment infos: one page a fragment, titled with the info's title.
    public abstract class MvxViewPagerFragmentAdapter : FragmentPagerAdapter
    {
        protected MvxViewPagerFragmentAdapter(Context context, FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments)
            : base(fragmentManager)
        {
            Context = context;
            Fragments = fragments;
        }

        public Context Context { get; }

        public IEnumerable<FragmentInfo> Fragments { get; }

        public override int Count
        {
            // The sequence is enumerated anew on each call, and a list passed in is kept by
            // reference, so items added to it later change the count.
            get { return Fragments.Count(); }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(Fragments.ElementAt(position).Title);
        }

        protected static string FragmentJavaName(Type fragmentType)
        {
            // Joins the lowercased namespace and the unchanged type name, e.g. namespace
            // GarveRex.Droid.Views and type HomeFragment give garverex.droid.views.HomeFragment.
            return fragmentType.Namespace.ToLowerInvariant() + "." + fragmentType.Name;
        }
    }
}
