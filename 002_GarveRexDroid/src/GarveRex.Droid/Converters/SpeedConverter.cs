/*
 * Turns a speed in metres per second into km/h or mph, and returns a number, not a formatted
 * string.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Converters
{
    // Metres per second to km/h or mph, as the unit setting asks.
    public class SpeedConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var metresPerSecond = System.Convert.ToDouble(value);

            // Metric multiplies by 3600 / 1000 = 3.6, so 5 m/s gives 18 km/h.
            if (Globals.Settings.UnitSetting == (int)UnitSetting.Metric)
                return metresPerSecond * 3.6;

            // 3600 seconds per hour divided by 1609.344 metres per mile, so 5 m/s gives 18000 /
            // 1609.344 ≈ 11.18 mph.
            return metresPerSecond * 3600 / 1609.344;
        }
    }
}
