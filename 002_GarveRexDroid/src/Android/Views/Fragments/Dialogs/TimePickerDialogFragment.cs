using System;

using Android.App;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using GarveRex.Portable.ViewModel;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Text.Format;
using MvvmCross.Binding.Droid.BindingContext;

namespace GarveRex.Droid.Views.Fragments
{
    public class TimePickerDialogFragment : MvxDialogFragment
    {
        TimeSpan _time;
        Context _context;

        public LogRunViewModel LogRunViewModel
        {
            get { return (LogRunViewModel)this.ViewModel; }
        }

        public TimePickerDialogFragment(Context context, TimeSpan time)
        {
            _context = context;
            _time = time;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            EnsureBindingContextSet(savedInstanceState);
            var timePickerDialog = new TimePickerDialog(_context, TimeSet, _time.Hours, _time.Minutes, DateFormat.Is24HourFormat(_context));

            timePickerDialog.SetTitle("enter start time");
            return timePickerDialog;
        }

        void TimeSet(Object sender, TimePickerDialog.TimeSetEventArgs timeSetEventArgs)
        {
            LogRunViewModel.RunTime = new TimeSpan(timeSetEventArgs.HourOfDay, timeSetEventArgs.Minute, 0);
        }
    }
}
