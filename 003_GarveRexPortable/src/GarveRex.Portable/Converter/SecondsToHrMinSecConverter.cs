/*
 * Formats a duration given as double seconds, int seconds or TimeSpan, using one of the
 * Model.Converter formatters. Pipe-separated keywords in the parameter choose the formatter, and
 * the first keyword in the fixed checking order wins. Without a matching keyword, the medium
 * format is used. Seconds are always rounded to a whole int first. Unlike the settings-aware
 * converters, no unit keyword is ever added.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;
using System.Linq;

namespace GarveRex.Portable.Converter
{
	public class SecondsToHrMinSecConverter :  IMvxValueConverter
	{
		/// <summary>
		/// Any unsupported value type leads to this empty string.
		/// </summary>
		public string FallBack { get { return ""; } }
		#region IValueConverter implementation
		
		public object ConvertBack (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}

		public object Convert (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			double seconds;
			if (value is double) {
				seconds = (double)value;
			} else if (value is int) {
				seconds = (int)value;
			}
			else if (value is TimeSpan) {
				// TotalSeconds keeps fractions, so 90.6 seconds rounds to 91 before formatting.
				seconds = ((TimeSpan)value).TotalSeconds;
			} else {
				if (FallBack != null) {
					if (parameter != null && parameter.ToString () == "shortpacer") {
						return string.Empty;
					}
					return FallBack;
				} else {
					throw new ArgumentException ("value must be numeric");
				}
			}

			// A non-string parameter yields no keywords and so the default medium format.
			string paramStr = parameter as string;
			string[] parameters = new string[] { };
			if (!String.IsNullOrEmpty (paramStr)) {
				parameters = paramStr.Split ('|');
			}

			// Keywords must match whole entries: "long|short" reaches this short branch before
			// "long" is checked.
			if (parameters.Contains ("short") || parameters.Contains("shortpacer")) {
				// Math.Round sends midpoints to even, so 2.5 seconds formats as 2.
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecShortFormat ((int)Math.Round (seconds));
			}
			if (parameters.Contains ("shortwithunits")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecShortFormat ((int)Math.Round (seconds));
			}
			if (parameters.Contains ("mediumshorteneddhours")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecMediumLongHoursShortenedFormat((int)Math.Round (seconds));
			}
			if (parameters.Contains ("long")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecLongFormat ((int)Math.Round (seconds));
			}
			if (parameters.Contains("intervalselection")) {
				// Uses the long format with an "approximately " prefix.
				var time = GarveRex.Portable.Model.Converter.SecondsToHrMinSecLongFormat ((int)Math.Round (seconds));
				return string.Format("approximately {0}",time);
			}
			if (parameters.Contains ("medium")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecMediumLongFormat ((int)Math.Round (seconds));
			}
			if (parameters.Contains ("intervals")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecIntervalShortenedFormat ((int)Math.Round (seconds));
			}
			// "shortintervals" is its own entry, so it never triggers the "intervals" branch
			// above.
			if (parameters.Contains ("shortintervals")) {
				return GarveRex.Portable.Model.Converter.SecondsToHrMinSecIntervalVeryShortenedFormat ((int)Math.Round (seconds));
			}
			if (parameters.Contains ("diarylistformat")) {
				return GarveRex.Portable.Model.Converter.DiaryListFormat ((int)Math.Round(seconds));
			}
			return GarveRex.Portable.Model.Converter.SecondsToHrMinSecMediumFormat ((int)Math.Round (seconds));
		}

		#endregion
	}
}
