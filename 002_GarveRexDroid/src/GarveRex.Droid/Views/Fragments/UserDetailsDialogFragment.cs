/*
 * Asks for user details through a layout bound to UserDetailsViewModel. SUBMIT saves the details
 * and then runs the host's OkCallback, while LATER runs only CancelCallback. A callback that was
 * never set is skipped.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class UserDetailsDialogFragment : CustomDialogFragmentBase
    {
        public UserDetailsViewModel UserDetailsViewModel
        {
            get { return (UserDetailsViewModel)ViewModel; }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.EnsureBindingContextSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.userdetailsdialog, null);

            var userDetailsTimeoutText = view.FindViewById<TextView>(Resource.Id.userDetailsTimeoutText);
            var bauhausFontFace = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/bauhaus.ttf");
            userDetailsTimeoutText.SetTypeface(bauhausFontFace, TypefaceStyle.Normal);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);
            builder.SetView(view);
            builder.SetPositiveButton("SUBMIT", (s, e) =>
            {
                UserDetailsViewModel.SaveUserDetails();
                // The callback runs only after SaveUserDetails has been called.
                OkCallback?.Invoke();
            });
            builder.SetNegativeButton("LATER", (s, e) =>
            {
                CancelCallback?.Invoke();
            });
            // The dialog is not cancelable, so Back and an outside touch do nothing and the user
            // must press SUBMIT or LATER.
            this.Cancelable = false;
            return builder.Create();
        }
    }
}
