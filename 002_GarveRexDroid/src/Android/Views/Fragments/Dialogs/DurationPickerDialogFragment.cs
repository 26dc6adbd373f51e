using System;
using XamTimeDurationPicker.Droid.Dialogs;
using XamTimeDurationPicker.Droid.Views;

namespace GarveRex.Droid.Views.Fragments
{
    public class DurationPickerDialogFragment : TimeDurationPickerDialogFragment
    {
        private Action<TimeSpan> _onDurationSet;
        private long _defaultDuration;

        public DurationPickerDialogFragment(long defaultDuration, Action<TimeSpan> onDurationSetAction)
        {
            _defaultDuration = defaultDuration;
            _onDurationSet = onDurationSetAction;
        }

        protected override long GetInitialDuration()
        {
            return _defaultDuration;
        }

        public override void OnDurationSet(TimeDurationPicker view, long duration)
        {
            _onDurationSet(TimeSpan.FromMilliseconds(duration));
        }
    }
}
