/*
 * Parses the value's string form as a date with DateTime.Parse and returns its abbreviated month
 * name using the "MMM" format. Converting back throws.
 */
using System;

namespace GarveRex.Droid.Converters
{
	public class StatsMonthConverter	
    {        
		public object Convert(object value, Type targetType, object parameter, 
			System.Globalization.CultureInfo culture)
		{
			return DateTime.Parse(value.ToString()).ToString("MMM");
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
