/*
 * Maps a pace to an interval intensity level and back, using IntervalIntesity for both directions.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Converter
{
	public class PaceToIntensityToLevelConverter : IMvxValueConverter
	{	
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			double pace;
			if (value is double || value is float) {
				pace = System.Convert.ToDouble(value);
			}
			else if (value is string && double.TryParse(value as string, out pace)) {
			}
			else 
				throw new ArgumentException("Pace must be a double or a numeric string.");
			
			var intensity = IntervalIntesity.PaceToIntensity(pace);
			return intensity.Level;
			
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// if type is not right, value will be zero
			int level = 0;
			if (value is int) {
				level = (int)value;
			} else if (value is float) {
				// The float is floored before conversion: 2.7f gives level 2, and -0.5f gives -1.
				level = System.Convert.ToInt32(Math.Floor((float)value));
			}
			// Returns the pace that IntervalIntesity assigns to that level, not the original pace.
			var intensity = new IntervalIntesity(level);
			return intensity.IntensityAsPace;
		}
		
	}
}
