/*
 * Returns one of two strings fixed at construction, based only on the resolved unit keyword. The
 * bound value is ignored.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class SettingsAwareBooleanConverter : SettingsAwareConverter, IMvxValueConverter
	{
		public SettingsAwareBooleanConverter (string metricUnit, string imperialUnit)
		{
			MetricUnit = metricUnit;
			ImperialUnit = imperialUnit;
		}
		public string MetricUnit { get; set; }
		public string ImperialUnit { get; set; }
		public string CurrentUnit {
			get {
				// Passing no parameter makes the result follow the global unit setting, or
				// ImperialUnit when SettingsAware is false.
				return Convert (null, null, null, null) as string;
			}
		}
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			var parameters = SettingsAwareSplitParameter (parameter);
			// Anything without "metric", including an explicit "imperial", gives ImperialUnit.
			if (!parameters.Contains ("metric")) {
				return ImperialUnit;
			}
			return MetricUnit;
		}
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
