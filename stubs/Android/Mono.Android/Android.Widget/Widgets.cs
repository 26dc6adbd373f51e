// Stand-in for android.widget's progress bars, seek bars, images, pickers, lists and toasts: each keeps the state it
// would show (progress, image, date, value) and raises the events a user's touch raises; a toast goes to the device log.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using StandIn.Droid;

namespace Android.Widget
{
    /// <summary>
    /// Each widget keeps its value in a plain field: ProgressBar and NumberPicker clamp what they
    /// are given into their range. SeekBar raises ProgressChanged only on a real change, and Slide
    /// wraps that change in the tracking events and marks it as from the user.
    /// </summary>
    public class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Lowering Max leaves a larger Progress as it is, while Android's setMax pulls the
        /// progress down to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get { return _progress; }
            set { SetProgress(value, false); }
        }

        public Drawable ProgressDrawable { get; set; }

        internal virtual void SetProgress(int progress, bool fromUser)
        {
            _progress = Math.Max(0, Math.Min(Max, progress));
        }

        internal override void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("android:max", out var max))
            {
                Max = int.Parse(AppResources.Resolve(max));
            }
            if (attributes.TryGetValue("android:progress", out var progress))
            {
                // Taken without clamping to 0..Max, unlike Android, which clamps the XML progress
                // as it does any other.
                _progress = int.Parse(AppResources.Resolve(progress));
            }
        }

        public override string DescribeState() => Progress + "/" + Max;
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context)
        {
        }

        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal override void SetProgress(int progress, bool fromUser)
        {
            var before = Progress;
            base.SetProgress(progress, fromUser);
            if (Progress != before)
            {
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            }
        }

        // The device's `slide`: the user drags the thumb to the value.
        internal void Slide(int progress)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            SetProgress(progress, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }

        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }

        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            Drawable = new Drawable(resId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        internal override void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("android:src", out var src) && src.StartsWith("@"))
            {
                SetImageResource(AppResources.ResolveId(src));
            }
        }

        public override string DescribeState() => Drawable?.ToString() ?? "";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public DateTime DateTime { get; set; } = DateTime.Today;

        public long MaxDate { get; set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            DateTime = new DateTime(year, month + 1, dayOfMonth);
        }

        public override string DescribeState() => DateTime.ToString("yyyy-MM-dd");
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public override string DescribeState() => Hour.ToString("00") + ":" + Minute.ToString("00");
    }

    public class NumberPicker : LinearLayout
    {
        int _value;

        public NumberPicker(Context context) : base(context)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public bool WrapSelectorWheel { get; set; }

        public int Value
        {
            get { return _value; }
            set
            {
                var before = _value;
                // Always clamps, even with WrapSelectorWheel set, where Android wraps a value past
                // either end round to the other.
                _value = Math.Max(MinValue, Math.Min(MaxValue, value));
                if (before != _value)
                {
                    // Raised for a value set in code too, while Android's setValue does not notify
                    // its listener.
                    ValueChanged?.Invoke(this, new ValueChangeEventArgs(this, before, _value));
                }
            }
        }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public override string DescribeState() => Value + " (" + MinValue + ".." + MaxValue + ")";

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(NumberPicker picker, int oldVal, int newVal)
            {
                Picker = picker;
                OldVal = oldVal;
                NewVal = newVal;
            }

            public NumberPicker Picker { get; }

            public int OldVal { get; }

            public int NewVal { get; }
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            StandIn.Device.Log("Toast", _text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
    }
}
