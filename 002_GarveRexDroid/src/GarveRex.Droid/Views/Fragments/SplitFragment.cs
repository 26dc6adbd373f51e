using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;

namespace GarveRex.Droid.Views.Fragments
{
    // One page of the diary's splits tabs; its data context is the SplitsPivotListItem of one split length.
    [Register("garverex.droid.views.fragments.SplitFragment")]
    public class SplitFragment : MvxFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            return this.BindingInflate(Resource.Layout.split_tab_layout, null);
        }
    }
}
