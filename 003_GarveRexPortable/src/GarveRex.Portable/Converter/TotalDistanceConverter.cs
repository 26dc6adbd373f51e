/*
 * Takes the LengthConverter result and shows it as a whole number above 100 or with one decimal
 * below.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class TotalDistanceConverter : LengthConverter
	{
		public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			var theval = (double)base.Convert (value, targetType, parameter, culture);
			if (theval > 100)
				return (int)theval;
			// For example, 42.195 gives "42.2".
			return String.Format ("{0:0.0}", theval);
		}
	
	}
}
