// Stand-in for the support library's fragments (Android.Support.V4.App): Fragment, FragmentManager,
// FragmentTransaction and FragmentActivity, on StandIn.Droid's shared fragment machinery.
using System;
using Android.App;
using Android.Content;
using StandIn.Droid;

namespace Android.Support.V4.App
{
    public class Fragment : FragmentCore
    {
        public FragmentActivity Activity => Host as FragmentActivity;

        // The fragment class by its Java name ("garverex.droid.views.fragments.SplitFragment") or C# name.
        public static Fragment Instantiate(Context context, string fname)
        {
            // An unknown name throws InvalidOperationException here, where the support library
            // throws Fragment.InstantiationException.
            return (Fragment)Activator.CreateInstance(ViewTypes.Find(fname) ?? throw new InvalidOperationException("Unable to instantiate fragment " + fname));
        }
    }

    public class FragmentManager : FragmentManagerCore
    {
        internal FragmentManager(Activity host) : base(host)
        {
        }

        public Fragment FindFragmentByTag(string tag) => FindByTag(tag) as Fragment;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : FragmentTransactionCore
    {
        internal FragmentTransaction(FragmentManager manager) : base(manager)
        {
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null)
        {
            Queue(containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            Queue(0, fragment, tag);
            return this;
        }
    }

    public class FragmentActivity : Activity
    {
        FragmentManager _supportFragmentManager;

        public FragmentManager SupportFragmentManager => _supportFragmentManager ?? (_supportFragmentManager = new FragmentManager(this));

        internal override void MoveFragments(ActivityState state)
        {
            base.MoveFragments(state);
            _supportFragmentManager?.Move(state);
        }
    }
}
