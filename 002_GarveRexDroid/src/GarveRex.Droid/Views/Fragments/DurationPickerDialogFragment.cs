using System;
using Android.OS;
using XamTimeDurationPicker.Droid.Dialogs;
using XamTimeDurationPicker.Droid.Views;

namespace GarveRex.Droid.Views.Fragments
{
    public class DurationPickerDialogFragment : TimeDurationPickerDialogFragment
    {
        private Action<TimeSpan> _onDurationSet;
        private long _defaultDuration;

        // the system makes the fragment again by this one after a rotation or a restore
        public DurationPickerDialogFragment()
        {
        }

        /// <summary>
        /// The picker reports durations in milliseconds (see OnDurationSet), so defaultDuration is
        /// given in the same unit.
        /// </summary>
        public DurationPickerDialogFragment(long defaultDuration, Action<TimeSpan> onDurationSetAction)
        {
            _defaultDuration = defaultDuration;
            _onDurationSet = onDurationSetAction;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // made again by the system: the action that takes the duration is gone
            if (_onDurationSet == null)
                Dismiss();
        }

        protected override long GetInitialDuration()
        {
            return _defaultDuration;
        }

        public override void OnDurationSet(TimeDurationPicker view, long duration)
        {
            // For example, 5400000 ms becomes 1:30:00. The action is only present when the
            // fragment was made by the two-argument constructor.
            _onDurationSet(TimeSpan.FromMilliseconds(duration));
        }
    }
}
