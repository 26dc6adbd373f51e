// Stand-in for XamTimeDurationPicker: a duration dialog whose display (id timeDurationPicker) takes typed hhmmss.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using StandIn.Droid;
using XamTimeDurationPicker.Droid.Views;

namespace XamTimeDurationPicker.Droid.Views
{
    public class TimeDurationPicker : FrameLayout
    {
        readonly EditText _display;

        public TimeDurationPicker(Context context) : base(context)
        {
            _display = new EditText(context) { Id = AppResources.Id("id", "timeDurationPicker") };
            AddView(_display);
        }

        /// <summary>
        /// The attributes are dropped and the view is built as from code, whereas an Android view
        /// inflated from a layout applies attributes such as its id.
        /// </summary>
        public TimeDurationPicker(Context context, IAttributeSet attrs) : this(context)
        {
        }

        // Milliseconds.
        public long Duration
        {
            get
            {
                var digits = new string(_display.Text.Where(char.IsDigit).ToArray()).PadLeft(6, '0');
                var seconds = int.Parse(digits.Substring(0, digits.Length - 4)) * 3600 + int.Parse(digits.Substring(digits.Length - 4, 2)) * 60 + int.Parse(digits.Substring(digits.Length - 2));
                return seconds * 1000L;
            }
            set
            {
                _display.Text = TimeSpan.FromMilliseconds(value).ToString(@"h\:mm\:ss");
            }
        }
    }
}

namespace XamTimeDurationPicker.Droid.Dialogs
{
    public abstract class TimeDurationPickerDialogFragment : Android.Support.V4.App.DialogFragment
    {
        protected virtual long GetInitialDuration() => 0;

        public abstract void OnDurationSet(TimeDurationPicker view, long duration);

        public override Dialog OnCreateDialog(Bundle savedInstanceState) => new TimeDurationPickerDialog(Activity, this);

        class TimeDurationPickerDialog : AlertDialog
        {
            readonly TimeDurationPickerDialogFragment _fragment;
            readonly TimeDurationPicker _picker;

            public TimeDurationPickerDialog(Context context, TimeDurationPickerDialogFragment fragment) : base(context)
            {
                _fragment = fragment;
                _picker = new TimeDurationPicker(context) { Duration = fragment.GetInitialDuration() };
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
