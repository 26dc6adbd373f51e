/*
 * Formats a pace given in seconds per meter as a time per kilometer or per mile. The unit keyword
 * from SettingsAwareSplitParameter picks the multiplier. The result is rounded to whole seconds
 * and passed to one of the Model.Converter formatters.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Converter
{
	public class PaceToHrMinSecConverter : SettingsAwareConverter, IMvxValueConverter
	{
		public virtual object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			double pace;
			if (value is double) {
				pace = (double)value;
			} else if (value is string) {
				pace = System.Convert.ToDouble (value);
			} else
				throw new Exception ("Must be a number or a numeric string.");

			var parameters = SettingsAwareSplitParameter (parameter);

			// Get pace in seconds per km/mile.
			if (parameters.Contains ("metric")) {
				// For example, 0.3 s/m becomes 300 seconds per km, or about 482.8 seconds per mile
				// in the imperial branch, which rounds to 483.
				pace = pace * 1000.0;
			} else {
				pace = pace * 1609.344;
			}

			int seconds = (int)Math.Round (pace);
			// Keywords are matched as whole list entries. If both "shortwithminutezeroes" and
			// "short" are present, the first one checked wins. With neither, the medium format is
			// used.
			if (parameters.Contains ("shortwithminutezeroes"))
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecShortFormatWithMinuteZeroes (seconds);
			if (parameters.Contains ("short"))
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecShortFormat (seconds);

			return GarveRex.Portable.Model.Converter.SecondsToHrMinSecMediumFormat (seconds);
		}

		public virtual object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
