/*
 * Formats a run's start time according to how recent it is. The "diary" parameter gives weekday,
 * short date and short time joined by a bullet. Otherwise RunKeyGroup decides the bucket. Output
 * strings use the current thread culture; the culture argument only feeds the grouping.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Converter
{
	public class StartTimeConverter : IMvxValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			var startTime = (DateTime)value;
			
			if (parameter != null) {
				if (parameter.ToString () == "diary") {
					return String.Format("{0:ddd}, {1:d} • {2:t}",startTime,startTime,startTime);
				}
			}
			var index = RunKeyGroup<Run>.GroupedRunIndex (startTime, culture);
			switch (index) {
			// Today, this week and three to six days ago show only the time of day.
			case (int)GroupedRunIndices.Today:
			case (int)GroupedRunIndices.InTheLastSevenDays:
			case (int)GroupedRunIndices.ThisWeek:
			case (int)GroupedRunIndices.InTheLastSevenDaysSixDaysAgo:
			case (int)GroupedRunIndices.InTheLastSevenDaysFiveDaysAgo:
			case (int)GroupedRunIndices.InTheLastSevenDaysFourDaysAgo:
			case (int)GroupedRunIndices.InTheLastSevenDaysThreeDaysAgo:
				return startTime.ToString ("t");
			// Yesterday and two days ago show the abbreviated weekday name.
			case (int)GroupedRunIndices.Yesterday:
			case (int)GroupedRunIndices.InTheLastSevenDaysTwoDaysAgo:
				return startTime.ToString ("ddd");
			default:
				// Older runs, and any unlisted bucket, show the short date.
				return startTime.ToString ("d");
			}
		}
		
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
