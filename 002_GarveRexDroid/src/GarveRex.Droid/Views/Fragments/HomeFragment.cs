using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views.Fragments
{
    // The home tab: the feed of cards (welcome, feedback, a feature and a social action, tips).
    [Register("garverex.droid.views.fragments.HomeFragment")]
    public class HomeFragment : MvxFragment
    {
        public HomeViewModel HomeViewModel
        {
            get { return (HomeViewModel)base.ViewModel; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            if (HomeViewModel == null)
                ViewModel = (Activity as MainView).ViewModel.HomeViewModel;

            return this.BindingInflate(Resource.Layout.Home_Layout, null);
        }

        public override void OnResume()
        {
            base.OnResume();

            // a new feature and social action each time the home tab comes back
            HomeViewModel.RandomizeCardContents();
        }
    }
}
