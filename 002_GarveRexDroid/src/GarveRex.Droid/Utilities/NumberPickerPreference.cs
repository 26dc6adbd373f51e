using System.Globalization;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;
using Android.Widget;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Utilities
{
    // A whole number (age, resting and maximum heart rate) picked in a dialog and stored as an int.
    public class NumberPickerPreference : DialogPreference
    {
        NumberPicker _picker;
        int _value;

        public NumberPickerPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // the maximum heart rate has no fixed default: until one is set, AppSettings computes it from sex and age
            if (Key == AppSettings.MaxHeartRateSettingKeyName)
            {
                _value = Globals.Settings.MaxHeartRateSetting;
            }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                PersistInt(value);
            }
        }

        protected override View OnCreateDialogView()
        {
            _picker = new NumberPicker(Context) { MinValue = 0, MaxValue = 250, WrapSelectorWheel = false };
            _picker.Value = Value;
            return _picker;
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            if (positiveResult && CallChangeListener(_picker.Value))
            {
                Value = _picker.Value;
            }
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Value = restorePersistedValue ? GetPersistedInt(_value) : int.Parse(defaultValue.ToString(), CultureInfo.InvariantCulture);
        }
    }
}
