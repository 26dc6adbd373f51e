using MvvmCross.Droid.Support.V7.AppCompat;

namespace GarveRex.Droid.Views
{
    // The base of the standard, pacer and interval run screens.
    public abstract class BaseRunView : MvxAppCompatActivity
    {
    }
}
