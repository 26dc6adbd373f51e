/*
 * Unwraps a bound MvxColor to its ARGB int so it can be applied to Android color properties.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform.Converters;
using MvvmCross.Core;
using MvvmCross.Platform.Plugins;
using Android.Graphics;
using MvvmCross.Platform.UI;
using System.Globalization;

namespace GarveRex.Droid.Converters
{
	public class VmColorConverter :
		MvxValueConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var mvxColor = value as MvxColor;
			
			if (mvxColor != null)
				return mvxColor.ARGB;

			// Null, or any value that is not an MvxColor, gets the ARGB of a fixed fallback color.
			return new MvxColor(0xffffffff).ARGB;
		}
	}
}
