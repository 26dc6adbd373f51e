/*
 * Shows a track name, with a fixed placeholder for a null or empty name.
 */
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;


namespace GarveRex.Portable.Converter
{
	public class TracknameConverter: IMvxValueConverter 
	{	
		public string DefaultName { get { return "UNNAMED TRACK"; } }
		public int Length { get { return 30; } }
		public object Convert (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			string val = value as string;
			if (val != null && val.Length > 0) {
				if (parameter == null) {
					// Any non-null parameter keeps the original casing.
					val = val.ToUpper ();
				}
				// Only names over 33 characters are cut to 30 plus "...", so names of 31 to 33
				// characters stay whole.
				if (val.Length > Length + 3) {
					return val.Substring (0, Length) + "...";
				} else {
					return val;
				}
			} else {
				return DefaultName;
			}
		}
		public object ConvertBack (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
