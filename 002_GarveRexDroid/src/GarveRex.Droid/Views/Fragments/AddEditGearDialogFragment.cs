/*
 * Builds the gear edit dialog from a bound layout over the GearViewModel that the caller assigns
 * before showing it. Save runs the view model's SaveGearCommand, and Cancel only closes the
 * dialog, because alert dialog buttons dismiss it after their handler runs.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.ViewModel;
using MvvmCross.Binding.Droid.BindingContext;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class AddEditGearDialogFragment : MvxDialogFragment
    {
        public GearViewModel GearViewModel
        {
            get { return (GearViewModel)ViewModel; }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The binding context has to exist before BindingInflate, or the layout's bindings
            // would have no view model to read.
            EnsureBindingContextSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.addeditgeardialog, null);

            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);
            builder.SetTitle("edit gear");
            builder.SetPositiveButton(Resources.GetString(Resource.String.save), (s, e) =>
            {
                GearViewModel.SaveGearCommand.Execute();
            });
            builder.SetNegativeButton(Resources.GetString(Resource.String.cancel), (s, e) =>
            {

            });

            return builder.Create();
        }
    }
}
