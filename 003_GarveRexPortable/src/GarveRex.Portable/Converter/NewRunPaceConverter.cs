/*
 * Blanks out pace values outside a plausible range, then delegates formatting to
 * PaceToHrMinSecConverter.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	public class NewRunPaceConverter : PaceToHrMinSecConverter, IMvxValueConverter
	{	
		public string IfValueIsImpossible{ get { return "--"; } }
		public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			var parameters = SettingsAwareSplitParameter (parameter);
			// Bounds are per meter: metric 0.06..3.59 times 1000 gives 60..3590 s/km. Imperial
			// 0.06/1.609344 times 1609.344 also gives 60 s per mile.
			double unitFactor = parameters.Contains("metric") ? 1.0 :  1.609344;
			// any numbers must be between 0.06 and 3.59
			if ((System.Convert.ToDouble (value) < 0.06/unitFactor) || (System.Convert.ToDouble (value) > 3.59/unitFactor)) {
				return IfValueIsImpossible;
			}
			return base.Convert (value, targetType, parameter, culture);
		}
		
	}
}
