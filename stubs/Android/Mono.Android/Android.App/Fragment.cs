// Stand-in for android.app.Fragment, FragmentManager and FragmentTransaction (the platform fragments, as the map
// fragment uses them); the lifecycle and transactions are StandIn.Droid's shared fragment machinery.
using StandIn.Droid;

namespace Android.App
{
    public class Fragment : FragmentCore
    {
        public Activity Activity => Host;

        public FragmentManager FragmentManager => Host?.FragmentManager;
    }

    public class FragmentManager : FragmentManagerCore
    {
        internal FragmentManager(Activity host) : base(host)
        {
        }

        public Fragment FindFragmentById(int id) => FindById(id) as Fragment;

        public T FindFragmentById<T>(int id) where T : Fragment => FindById(id) as T;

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
            Operation('+', containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null)
        {
            Operation('r', containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Operation('-', 0, fragment, null);
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            BackStack();
            return this;
        }
    }
}
