/*
 * Shows the platform date picker seeded with a date and, once a date is set, writes it into one of
 * three view model properties chosen by the PickerType passed in. The caller must use the
 * three-argument constructor and assign ViewModel before Show, and the picker type decides which
 * view model type ViewModel is cast to.
 */
using System;
using Android.App;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.ViewModel;
using Android.Views;
using Android.Content;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using GarveRex.Droid.Utilities;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Views.Fragments
{
    public class DatePickerDialogFragment : MvxDialogFragment
    {
        DateTime _date;
        PickerType _pickerType;

        // the system makes the fragment again by this one after a rotation or a restore
        public DatePickerDialogFragment()
        {
        }

        public DatePickerDialogFragment(Context context, DateTime date, PickerType pickerType)  
        {
            _date = date;
            _pickerType = pickerType;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // made again by the system: the view model that takes the date is gone
            if (ViewModel == null)
                Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            EnsureBindingContextSet(savedInstanceState);
            // Android months start at 0, so March 15 is passed as month 2, while the year and day
            // are passed unchanged.
            var datePickerDialog = new DatePickerDialog(Activity, DateSet, _date.Year, _date.Month - 1, _date.Day);

            datePickerDialog.SetTitle("enter date");
            // Today is the latest date the user can pick, converted for MaxDate, which takes
            // milliseconds.
            datePickerDialog.DatePicker.MaxDate = Helpers.ToJavaDateMillis(DateTime.Today);
            return datePickerDialog;
        }

        void DateSet(Object sender, DatePickerDialog.DateSetEventArgs dateSetEventArgs)
        {
            // The cast must match the picker type: LogRunViewModel for LogRun and StatsViewModel
            // for the two stats dates. Any other picker type leaves every property unchanged.
            switch (_pickerType)
            {
                case PickerType.LogRun:
                    ((LogRunViewModel)ViewModel).RunDate = dateSetEventArgs.Date;
                    break;
                case PickerType.StatsStartDate:
                    ((StatsViewModel)ViewModel).CustomFilterStartDate = dateSetEventArgs.Date;
                    break;
                case PickerType.StatsEndDate:
                    ((StatsViewModel)ViewModel).CustomFilterEndDate = dateSetEventArgs.Date;
                    break;
            }
        }
    }
}
