/*
 * Abbreviates large calorie totals to "k" or "m" strings, while small totals are returned as an
 * int. Values that are neither double nor int count as 0.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class TotalCaloriesConverter : IMvxValueConverter
	{	
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			double thevalue = 0;
			if (value is double) {
				thevalue = (double)value;
			} else if (value is int) {
				thevalue = (int)value;
			}
			if (thevalue > 9999999)
				return String.Format ("{0:F0}m", thevalue / 1000000);
			if (thevalue > 999999)
				return String.Format ("{0:#.#}m", thevalue / 1000000); ;
			if (thevalue > 99999)
				return String.Format ("{0:F0}k", thevalue / 1000);
			if (thevalue > 9999)
				return String.Format ("{0:#.#}k", thevalue / 1000);
			return (int)thevalue;
		}
		
	
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
		
	}
}
