/*
 * Formats a run's burnt energy as a whole number of kilocalories, using the culture the binding
 * passes in.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace GarveRex.Droid.Converters
{
    // The calories a run burnt, in kilocalories.
    public class CalorieConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The "0" format rounds to a whole number with no decimals, so 312.6 shows as "313
            // kcal".
            return string.Format(culture, "{0:0} kcal", System.Convert.ToDouble(value));
        }
    }
}
