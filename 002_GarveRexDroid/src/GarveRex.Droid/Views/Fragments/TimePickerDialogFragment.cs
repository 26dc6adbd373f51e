/*
 * Shows the platform time picker seeded with a start time and writes the chosen time into
 * LogRunViewModel.RunTime. The caller must use the two-argument constructor and assign ViewModel
 * before Show.
 */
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

        public LogRunViewModel LogRunViewModel
        {
            get { return (LogRunViewModel)this.ViewModel; }
        }

        // the system makes the fragment again by this one after a rotation or a restore
        public TimePickerDialogFragment()
        {
        }

        public TimePickerDialogFragment(Context context, TimeSpan time)
        {
            _time = time;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // made again by the system: the view model that takes the time is gone
            if (ViewModel == null)
                Dismiss();
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            EnsureBindingContextSet(savedInstanceState);
            // Only the hour and minute parts of the TimeSpan seed the picker, so 1.02:15:40 opens
            // at 02:15. The picker uses a 12-hour or 24-hour face to match the device setting.
            var timePickerDialog = new TimePickerDialog(Activity, TimeSet, _time.Hours, _time.Minutes, DateFormat.Is24HourFormat(Activity));

            timePickerDialog.SetTitle("enter start time");
            return timePickerDialog;
        }

        void TimeSet(Object sender, TimePickerDialog.TimeSetEventArgs timeSetEventArgs)
        {
            // Seconds are set to zero, so picking 19:30 stores 19:30:00.
            LogRunViewModel.RunTime = new TimeSpan(timeSetEventArgs.HourOfDay, timeSetEventArgs.Minute, 0);
        }
    }
}
