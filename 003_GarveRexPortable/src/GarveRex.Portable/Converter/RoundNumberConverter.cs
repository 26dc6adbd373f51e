/*
 * Rounds numbers for display and back. Math.Round sends midpoints to the even neighbour, so 2.5
 * becomes 2.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Converter
{
	public class RoundNumberConverter : IMvxValueConverter
	{	
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			double val;
			if (value is double || value is float) {
				val = System.Convert.ToDouble(value);
			}
			else if (value is string && double.TryParse(value as string, out val)) {
			}
			else 
				throw new ArgumentException("Pace must be a double or a numeric string.");
			
			return Math.Round(val);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value is unboxed as float, so any other boxed type throws InvalidCastException.
			return System.Convert.ToInt32(Math.Round((float)value));
		}
		
	}
}
