/*
 * Shows statistics bound to StatsViewModel, taking the MainView's StatsViewModel when none was
 * assigned, and opens a date picker for the custom filter's start or end date when the view model
 * asks. The date click handlers are attached in OnResume and removed in OnPause, so only a resumed
 * fragment opens pickers. Each resume also lets the view model update if the units changed.
 */
using System;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using Android.Support.V7.Widget;
using Android.Runtime;
using Android.Support.V4.App;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace GarveRex.Droid.Views.Fragments
{
    [Register("garverex.droid.views.fragments.StatsFragment")]
    public class StatsFragment : MvxFragment
    {
        public StatsViewModel StatsViewModel
        {
            get { return (StatsViewModel)base.ViewModel; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            if (StatsViewModel == null)
                ViewModel = (Activity as MainView).ViewModel.StatsViewModel;

            var view = this.BindingInflate(Resource.Layout.statsfragment, null);

            // The handler is attached before FireLoadDataEvent so it can receive the event. It
            // removes itself on its first call, so it handles only one load.
            StatsViewModel.LoadDataEvent += LoadDataEvent;
            StatsViewModel.FireLoadDataEvent();

            return view;
        }

        private async void LoadDataEvent(object sender, EventArgs e)
        {  
            StatsViewModel.LoadDataEvent -= LoadDataEvent;
        }

        public override void OnResume()
        {
            base.OnResume();

            if (StatsViewModel != null)
            {
                StatsViewModel.ChangeStartDateClicked += ChangeStartDateClicked;
                StatsViewModel.ChangeEndDateClicked += ChangeEndDateClicked;
                StatsViewModel.UpdateIfUnitsChanged();
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            StatsViewModel.ChangeStartDateClicked -= ChangeStartDateClicked;
            StatsViewModel.ChangeEndDateClicked -= ChangeEndDateClicked;
        }

        private void ChangeStartDateClicked(object sender, EventArgs eventArgs)
        {
            // The picker opens on the current start date and, as a StatsStartDate picker, writes
            // the chosen date back to CustomFilterStartDate on this same view model.
            var pickerFragment = new DatePickerDialogFragment(Activity, StatsViewModel.CustomFilterStartDate, PickerType.StatsStartDate)
            {
                ViewModel = ViewModel
            };
            pickerFragment.Show(Activity.SupportFragmentManager, "statsstartdatepicker");
        }

        private void ChangeEndDateClicked(object sender, EventArgs eventArgs)
        {
            // Works like the start date picker but reads and writes the end date, under its own
            // tag.
            var pickerFragment = new DatePickerDialogFragment(Activity, StatsViewModel.CustomFilterEndDate, PickerType.StatsEndDate)
            {
                ViewModel = ViewModel
            };
            pickerFragment.Show(Activity.SupportFragmentManager, "statsenddatepicker");

        }
    }
}
