/*
 * Turns a bound boolean into an Android color int read from the app resources. True gives the
 * light text color and false gives the primary color.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using GarveRex.Portable.ViewModel;
using System.Globalization;
using MvvmCross.Platform.Plugins;

namespace GarveRex.Droid.Converters
{
	public class BooleanToPrimaryColorConverter : MvxValueConverter
    {
        public override object Convert(
            object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boolean, because the unboxing cast throws on null or on any
            // other type.
            if ((bool)value)
            {
                return Application.Context.Resources.GetColor(Resource.Color.lightTextColor);
            }

            return Application.Context.Resources.GetColor(Resource.Color.primary);
        }
    }
}
