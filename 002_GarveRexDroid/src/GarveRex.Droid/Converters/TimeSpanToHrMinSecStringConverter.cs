using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Converter;

namespace GarveRex.Droid.Converters
{
    // The text of the interval setup's time button: the interval's time, or "time" for an interval set by distance.
    public class TimeSpanToHrMinSecStringConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "time";

            return new SecondsToHrMinSecConverter().Convert(value, targetType, parameter, culture);
        }
    }
}
