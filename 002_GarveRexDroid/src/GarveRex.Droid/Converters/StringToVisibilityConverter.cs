/*
 * Collapses a view when its bound string is null or empty and shows it otherwise. A bound value
 * that is not a string makes the cast throw.
 */
using System;
using MvvmCross.Platform.Converters;
using MvvmCross.Core;
using MvvmCross.Platform.Plugins;
using System.Globalization;
using MvvmCross.Plugins.Visibility;
using MvvmCross.Platform.UI;

namespace GarveRex.Droid.Converters
{
	public class StringToVisibilityConverter :	MvxBaseVisibilityValueConverter
	{
		protected override MvxVisibility Convert(object value, object parameter, CultureInfo culture)
		{
			if (string.IsNullOrEmpty((string)value))
				return MvxVisibility.Collapsed;

			return MvxVisibility.Visible;
		}
	}
}
