/*
 * Shows a named goal distance when a rounded double matches a key in
 * Globals.GOAL_TRAINER_DISTANCES. Other values get the base descriptive label.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class PacerAttemptLengthConverter : MeterToDescriptiveConverter 
	{	
		public override object Convert (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			if (value is double) {
				// Math.Round rounds halves to even, so 400.5 becomes 400.
				int dist = (int)Math.Round ((double)value);
				if (Globals.GOAL_TRAINER_DISTANCES.ContainsKey (dist)) {
					return Globals.GOAL_TRAINER_DISTANCES [dist];
				}
			}
			return base.Convert (value, targetType, parameter, culture);
		}
	}
}
