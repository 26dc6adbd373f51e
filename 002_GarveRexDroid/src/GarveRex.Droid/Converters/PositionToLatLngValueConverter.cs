/*
 * Converts between the app's Position and the Google Maps LatLng in both directions. Latitude and
 * longitude are copied unchanged, so a two-way map binding reads and writes the same coordinates.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;
using Android.Gms.Maps.Model;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Droid.Converters
{
	public class PositionToLatLngValueConverter
        : MvxValueConverter<Position, LatLng>
	{
		protected override LatLng Convert(
            Position value, Type targetType, object parameter, CultureInfo culture)
		{
            return new LatLng(value.Latitude, value.Longitude);
		}

		protected override Position ConvertBack(LatLng value, Type targetType, object parameter, CultureInfo culture)
		{
			return new Position() { Latitude = value.Latitude, Longitude = value.Longitude };
		}
	}
}
