// Stand-in for MvvmCross 4's support-library fragments (MvvmCross.Droid.Support.V4): MvxFragment and MvxDialogFragment,
// which share its binding plumbing (an MvxFragment is a DialogFragment that shows no dialog).
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : DialogFragment, IMvxBindingContextOwner
    {
        protected MvxFragment()
        {
            ShowsDialog = false;
            BindingContext = new MvxAndroidBindingContext(() => Activity);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext.ClearAllBindings();
        }
    }

    public class MvxDialogFragment : MvxFragment
    {
        protected MvxDialogFragment()
        {
            ShowsDialog = true;
        }

        // The binding context is made with the fragment and finds the activity when a layout is inflated.
        public void EnsureBindingContextSet(Bundle savedInstanceState)
        {
            BindingContext = BindingContext ?? new MvxAndroidBindingContext(() => Activity);
        }
    }
}
