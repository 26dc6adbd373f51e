/*
 * Shows a menu of gear actions bound to the GearViewModel that the caller sets before Show, with
 * no title or buttons. The dialog dismisses itself whenever the view model raises
 * GearMenuItemClicked. That handler is added while the dialog is built and removed in OnDestroy,
 * so the view model holds no reference to a destroyed dialog.
 */
using System;

using Android.App;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.ViewModel;
using Android.Views;
using Android.Support.V7.App;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Binding.Droid.BindingContext;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class GearMenuDialogFragment : MvxDialogFragment
    {
        public GearViewModel GearViewModel
        {
            get { return (GearViewModel)ViewModel; }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.EnsureBindingContextSet(savedInstanceState);
            // Removed again in OnDestroy, so the view model keeps no handler for a dialog that is
            // gone.
            GearViewModel.GearMenuItemClicked += DismissDialog;
            var view = this.BindingInflate(Resource.Layout.gearmenudialog, null);

            var builder = new AlertDialog.Builder(Activity);

            builder.SetView(view);
            return builder.Create();
        }

        public override void OnDestroy()
        {
            GearViewModel.GearMenuItemClicked -= DismissDialog;
            base.OnDestroy();
        }

        private void DismissDialog(object sender, EventArgs eventArgs)
        {
            Dismiss();
        }
    }
}
