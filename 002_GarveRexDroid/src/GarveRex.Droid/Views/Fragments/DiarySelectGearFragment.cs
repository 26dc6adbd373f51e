/*
 * Lets the user pick the gear used on a run through a layout bound to RunDetailViewModel, styled
 * with MyAlertDialogStyle. The choice is made through the bindings. OK only runs the OkCallback
 * set by the host, and when no callback was set the button just closes the dialog.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using MvvmCross.Binding.Droid.BindingContext;
using GarveRex.Portable.ViewModel;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class DiarySelectGearFragment : CustomDialogFragmentBase
    {
        public RunDetailViewModel RunDetailViewModel
        {
            get { return (RunDetailViewModel)ViewModel; }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.EnsureBindingContextSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.diaryselectgearfragment, null);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);
            builder.SetView(view);
            builder.SetTitle("select gear used on your run");
            builder.SetPositiveButton("OK", (s, e) =>
            {
                OkCallback?.Invoke();
            });
            return builder.Create();
        }
    }
}
