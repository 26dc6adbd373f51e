/*
 * Maps a run type to an icon resource name. Standard runs and unlisted values get an empty string,
 * meaning no icon.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Converter
{
	public class RunTypeToIconConverter : IMvxValueConverter
	{	
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{	
			// Unboxing requires a boxed RunType or an enum-compatible value.
			RunType runType = (RunType)value;

			switch (runType) {
			case RunType.Standard:
				return String.Empty;
			case RunType.Pacer:
				return "ic_runtype_pacer";
			case RunType.Interval:
				return "ic_runtype_intervals";
			default:
				return String.Empty;
			}

		}



		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
{
	throw new NotImplementedException ();
}
		
	}
}
