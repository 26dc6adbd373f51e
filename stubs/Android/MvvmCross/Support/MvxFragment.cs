// Stand-in for MvvmCross 4's support-library fragments (MvvmCross.Droid.Support.V4): MvxFragment and MvxDialogFragment.
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Fragment, IMvxBindingContextOwner
    {
        protected MvxFragment()
        {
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

    public class MvxDialogFragment : DialogFragment, IMvxBindingContextOwner
    {
        protected MvxDialogFragment()
        {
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

        // The binding context is made with the fragment and finds the activity when a layout is inflated.
        public void EnsureBindingContextSet(Bundle savedInstanceState)
        {
            BindingContext = BindingContext ?? new MvxAndroidBindingContext(() => Activity);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext.ClearAllBindings();
        }
    }
}
