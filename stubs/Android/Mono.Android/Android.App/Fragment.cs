// Stand-in for android.app.Fragment and FragmentManager (the platform fragments, as the map fragment uses them); the
// lifecycle is StandIn.Droid's shared fragment machinery.
using StandIn.Droid;

namespace Android.App
{
    public class Fragment : FragmentCore
    {
        public Activity Activity => Host;
    }

    public class FragmentManager : FragmentManagerCore
    {
        internal FragmentManager(Activity host) : base(host)
        {
        }

        public Fragment FindFragmentById(int id) => FindById(id) as Fragment;

        public T FindFragmentById<T>(int id) where T : Fragment => FindById(id) as T;
    }
}
