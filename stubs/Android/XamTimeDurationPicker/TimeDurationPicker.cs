// Stand-in for the XamTimeDurationPicker library: a dialog fragment showing a duration picker (hours, minutes,
// seconds) with OK/Cancel; OK hands the picked duration in milliseconds to OnDurationSet.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using XamTimeDurationPicker.Droid.Views;

namespace XamTimeDurationPicker.Droid.Views
{
    public class TimeDurationPicker : FrameLayout
    {
        public TimeDurationPicker(Context context) : base(context)
        {
        }

        public TimeDurationPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // Milliseconds.
        public long Duration { get; set; }

        public override string DescribeState() => TimeSpan.FromMilliseconds(Duration).ToString(@"h\:mm\:ss");
    }
}

namespace XamTimeDurationPicker.Droid.Dialogs
{
    public abstract class TimeDurationPickerDialogFragment : Android.Support.V4.App.DialogFragment
    {
        protected virtual long GetInitialDuration() => 0;

        public abstract void OnDurationSet(TimeDurationPicker view, long duration);

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new TimeDurationPickerDialog(Activity, this);

        // The picker has the id "timeDurationPicker", so the device can set it.
        class TimeDurationPickerDialog : AlertDialog
        {
            readonly TimeDurationPickerDialogFragment _fragment;
            readonly TimeDurationPicker _picker;

            public TimeDurationPickerDialog(Context context, TimeDurationPickerDialogFragment fragment) : base(context)
            {
                _fragment = fragment;
                _picker = new TimeDurationPicker(context) { Id = StandIn.Droid.AppResources.Id("id", "timeDurationPicker"), Duration = fragment.GetInitialDuration() };
                SetContentView(_picker);
                SetButton(DialogButtonType.Positive, "OK", null);
                SetButton(DialogButtonType.Negative, "Cancel", null);
            }

            internal override void OnButton(DialogButtonType which)
            {
                if (which == DialogButtonType.Positive)
                {
                    _fragment.OnDurationSet(_picker, _picker.Duration);
                }
            }
        }
    }
}
