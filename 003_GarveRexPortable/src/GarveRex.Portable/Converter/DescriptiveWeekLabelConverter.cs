/*
 * Labels a date by week for display: "current" for dates from the start of this week onward,
 * "last" for the seven days before that, and otherwise the week number and year. The date is
 * parsed from the value's string form. The week start follows the culture's first day of week.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class DescriptiveWeekLabelConverter : IMvxValueConverter
	{	
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			var theDate = DateTime.Parse (value.ToString ());
			var dtformat = culture.DateTimeFormat;
			var current = DateTime.Now.StartOfWeek(dtformat.FirstDayOfWeek);
			var last = current.AddDays(-7);
			if (theDate >= current) {
				return "current";
			}
			if (theDate >= last) {
				return "last";
			}
			{
				// The year comes from the date itself, so week 7 formats as "7/" followed by the
				// date's four-digit year.
				int weekno = DateTimeExtensions.WeekOfYear(theDate,culture);
				return String.Format("{0:d}/{1:yyyy}",weekno,theDate);
			}
		}
		
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
		
	}
}
