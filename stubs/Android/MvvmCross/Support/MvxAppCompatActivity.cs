// Stand-in for MvvmCross 4's support-library activities (MvvmCross.Droid.Support.V7.AppCompat, .V4): MvxActivity.
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>
    /// Here an MvxActivity; MvvmCross bases it on AppCompatActivity.
    /// </summary>
    public class MvxAppCompatActivity : MvxActivity
    {
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragmentActivity : MvxActivity
    {
    }
}
