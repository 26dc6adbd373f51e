/*
 * Formats a bound number to at most two decimals when the binding parameter is "x.xx". Any other
 * parameter returns the value unchanged, and a null parameter throws at ToString.
 */
using System;
using MvvmCross.Platform.Converters;
using MvvmCross.Core;
using MvvmCross.Platform.Plugins;
using System.Globalization;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Converters
{
	public class NumberDigitFormatConverter :
		MvxValueConverter
	{
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = parameter.ToString();

            // For example, 3.14159 gives "3.14" and 2.0 gives "2". The current culture is used
            // here, not the culture argument.
            if (format == "x.xx")
                return string.Format("{0:0.##}", value);

            return value;
        }
	}
}
