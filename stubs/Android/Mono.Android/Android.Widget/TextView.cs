// Stand-in for android.widget's text views and buttons: TextView/EditText keep their text and hint and raise
// TextChanged/AfterTextChanged; compound buttons (CheckBox, RadioButton, Switch) keep their checked state.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Java.Lang;
using StandIn.Droid;

namespace Android.Widget
{
    /// <summary>
    /// Text is a plain string with null stored as empty, and each change is reported as the whole
    /// old text replaced by the new, then AfterTextChanged. Compound buttons raise CheckedChange
    /// only when the state flips, and PerformClick toggles before the click.
    /// </summary>
    public class TextView : View
    {
        string _text = "";

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                var before = _text;
                _text = value ?? "";
                // Setting the same text raises no events here, while Android's setText notifies
                // its text watchers even then.
                if (before != _text)
                {
                    TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, before.Length, _text.Length));
                    AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
                }
            }
        }

        public string Hint { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetText(ICharSequence text, BufferType type)
        {
            Text = text?.ToString();
        }

        public Color CurrentTextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }

        public float TextSize { get; private set; }

        /// <summary>
        /// The unit is ignored and the size kept as given, while Android converts it to pixels,
        /// which its TextSize then reports.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = size;
        }

        /// <summary>
        /// Ignored here, unlike Android, which applies the typeface.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
        }

        public int CompoundDrawablePadding { get; set; }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
        }

        public InputTypes InputType { get; set; }

        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }

        internal override void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("android:text", out var text))
            {
                Text = AppResources.Resolve(text);
            }
            if (attributes.TryGetValue("android:hint", out var hint))
            {
                Hint = AppResources.Resolve(hint);
            }
        }

        public override string DescribeState()
        {
            return Text.Length == 0 && Hint != null ? "hint \"" + Hint + "\"" : "\"" + Text.Replace("\n", "\\n") + "\"";
        }

        public enum BufferType
        {
            Spannable = 1,
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public void SetButtonDrawable(Drawable drawable)
        {
        }

        internal override void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            if (attributes.TryGetValue("android:checked", out var isChecked))
            {
                _checked = isChecked == "true";
            }
        }

        public override string DescribeState() => base.DescribeState() + (Checked ? " checked" : " unchecked");

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // A radio button is checked by a tap, not unchecked.
        public override void Toggle()
        {
            Checked = true;
        }
    }
}
