/*
 * Shows the pace splits for the goal set up in PacerSetupViewModel, in a bound layout with a unit
 * label and a title that names the goal distance and time. The OK button only closes the dialog.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using System;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class PacerSetupSplitsDialogFragment : CustomDialogFragmentBase
    {
        public PacerSetupViewModel PacerSetupViewModel
        {
            get { return (PacerSetupViewModel)ViewModel; }
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.EnsureBindingContextSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.pacersetupsplitsdialog, null);

            var unitTextView = view.FindViewById<TextView>(Resource.Id.UnitText);
            // A metric unit setting labels the splits KM, and every other unit setting gives MILE.
            unitTextView.Text = (Globals.Settings.UnitSetting == (int)GarveRex.Portable.Model.UnitSetting.Metric) ? "KM" : "MILE";

            var builder = new AlertDialog.Builder(Activity, Resource.Style.MyAlertDialogStyle);

            // GoalTime goes through SecondsToHrMinSecConverter with the "short" parameter, so the
            // title reads "Splits for <distance> in <time>".
            string goalPaceDescriptionShortened = new GarveRex.Portable.Converter.SecondsToHrMinSecConverter().Convert(PacerSetupViewModel.GoalTime, null, "short", null).ToString();
            builder.SetTitle($"Splits for {PacerSetupViewModel.GoalDistanceDescription} in {goalPaceDescriptionShortened}");
            builder.SetView(view);
            builder.SetPositiveButton("OK", (s, e) => { });
            return builder.Create();
        }
    }
}
