/*
 * Edits the height that the settings store in centimetres, in the units the settings choose.
 * GetPersistedString formats the stored value, and PersistString pulls the digits out of whatever
 * was typed and converts them back. Both the summary text and the dialog field are refilled from
 * the settings.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Preferences;
using Android.Util;
using Android.Views;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Utilities
{
    // The height, typed in cm (metric) or feet and inches such as 5' 10" (imperial), stored by AppSettings as an int in cm.
    public class HeightEditTextPreference : EditTextPreference
    {
        public HeightEditTextPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override string GetPersistedString(string defaultReturnValue)
        {
            if (Globals.Settings.UnitSetting == (int)UnitSetting.Metric)
            {
                return string.Format("{0}", Globals.Settings.HeightSetting);
            }
            int feet, inches;
            MathStatic.HeightToFeetInches(Globals.Settings.HeightSetting, out feet, out inches);
            return string.Format("{0}\' {1}\"", feet, inches);
        }

        protected override bool PersistString(string value)
        {
            // These are the runs of digits in order. For imperial the first is feet and the second
            // is inches, and missing inches count as 0.
            var numbers = Regex.Matches(value ?? "", @"\d+").Cast<Match>().Select(m => int.Parse(m.Value)).ToList();
            // Unchanged text is not written, so rounding through feet and inches can't shift the
            // stored centimetres.
            if (value == GetPersistedString(null))
            {
                return true;
            }
            if (numbers.Count == 0)
            {
                // With no digits at all the stored height stays as it was.
                return false;
            }
            // For example, 5' 10" gives 30.48 × 5 + 2.54 × 10 = 177.8, which rounds to 178 cm.
            Globals.Settings.HeightSetting = Globals.Settings.UnitSetting == (int)UnitSetting.Metric
                ? numbers[0]
                : (int)Math.Round(30.48 * numbers[0] + 2.54 * numbers.Skip(1).FirstOrDefault());
            return true;
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Text = GetPersistedString(null);
        }

        // the units may have changed since the screen opened
        protected override void OnBindDialogView(View view)
        {
            base.OnBindDialogView(view);
            EditText.Text = GetPersistedString(null);
        }
    }
}
