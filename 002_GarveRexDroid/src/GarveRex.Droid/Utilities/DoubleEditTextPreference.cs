/*
 * Skips Android's preference storage: the weight is read from and written to
 * Globals.Settings.WeightSetting directly. The dialog is shown the current value as text, and only
 * a positive number is saved.
 */
using Android.Content;
using Android.Preferences;
using Android.Util;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Utilities
{
    // The weight, shown and typed in the user's units (kg or lbs) and stored by AppSettings as a double in kg.
    public class DoubleEditTextPreference : EditTextPreference
    {
        public DoubleEditTextPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override string GetPersistedString(string defaultReturnValue)
        {
            // Formatted with the current culture, so a value such as 72.5 may show as "72,5".
            return string.Format("{0}", Globals.Settings.WeightSetting);
        }

        protected override bool PersistString(string value)
        {
            double weight;
            // Unchanged text counts as saved without writing the setting again.
            if (value == GetPersistedString(null))
            {
                return true;
            }
            // Returning false tells the preference the value was not persisted. Non-numbers, zero
            // and negative values are rejected; TryParse uses the current culture, the same as the
            // formatting above.
            if (!double.TryParse(value, out weight) || weight <= 0)
            {
                return false;
            }
            Globals.Settings.WeightSetting = weight;
            return true;
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            // Ignores the restore flag and the default, and always shows the value from the
            // settings.
            Text = GetPersistedString(null);
        }
    }
}
