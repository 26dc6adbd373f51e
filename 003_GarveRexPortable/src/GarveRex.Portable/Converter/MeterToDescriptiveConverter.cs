/*
 * Turns a distance in meters into a short descriptive label through
 * Model.Converter.distanceToDescription, always with metric as default and base units 10 and 100.
 * The object overload checks the runtime type and forwards to the matching typed overload. Splits
 * flagged as laps are labelled "Lap" instead. Any other type throws NotImplementedException, and
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;



namespace GarveRex.Portable.Converter
{
	public class MeterToDescriptiveConverter : SettingsAwareConverter,  
			IMvxValueConverter
	{			
		public object Convert (double value, Type targetType, object parameter, CultureInfo culture)
		{
			return GarveRex.Portable.Model.Converter.distanceToDescription (value, true, 10, 100);	
		}

		/// <summary>
		/// Returns "Lap" for a lap, otherwise a description of the split's length.
		/// </summary>
		/// <returns>The description.</returns>
		/// <param name="value">Value.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter.</param>
		/// <param name="culture">Culture.</param>
		public object Convert (ISplit value, Type targetType, object parameter, CultureInfo culture)
		{
			var split = value;
			// The lap flag is checked before the length, so a lap never gets a distance label.
			if (split.IsLap) {
				return "Lap";
			}
			return GarveRex.Portable.Model.Converter.distanceToDescription (split.Length, true, 10, 100);	
		}

		public object Convert (string value, Type targetType, object parameter, CultureInfo culture)
		{
			return GarveRex.Portable.Model.Converter.distanceToDescription (System.Convert.ToDouble(value), true, 10, 100);	
		}

		public object Convert (int value, Type targetType, object parameter, CultureInfo culture)
		{
			return GarveRex.Portable.Model.Converter.distanceToDescription (value, true, 10, 100);	
		}
		
		/// <summary>
		/// Virtual so subclasses such as PacerAttemptLengthConverter can intercept values first. A
		/// boxed int is not a double, so it reaches the int branch.
		/// </summary>
		public virtual object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double) {
				return Convert ((double)value, targetType, parameter, culture);
			}
			if (value is ISplit) {
				return Convert ((ISplit)value, targetType, parameter, culture);
			}
			if (value is string) {
				return Convert ((string)value, targetType, parameter, culture);
			}
			if (value is int) {
				return Convert ((int)value, targetType, parameter, culture);
			}
			throw new NotImplementedException ("Convert is not implemented for this type.");
		}
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
