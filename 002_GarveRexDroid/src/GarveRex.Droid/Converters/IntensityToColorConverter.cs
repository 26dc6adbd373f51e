/*
 * Maps an interval's intensity to an Android color int from the app resources. The intensity can
 * be given directly or through an IntervalViewModel. Low or min intensity gives one color, mid
 * gives another, and anything else gives the high color.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;
using System.Globalization;
using GarveRex.Portable.ViewModel;
using Android.App;
using Android.Graphics;

namespace GarveRex.Droid.Converters
{
	public class IntensityToColorConverter : IMvxValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// Any other value, including null, reaches the ArgumentException below.
			if (value is IntervalIntesity)
				return Convert((IntervalIntesity)value, targetType, parameter, culture);

			if (value is IntervalViewModel)
				return Convert(((IntervalViewModel)value).Intensity, targetType, parameter, culture);

			throw new ArgumentException("The interval view model must be non-null.");
		}

		public object Convert(IntervalIntesity value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// The checks run in order, so an intensity flagged both low and mid gets the low
			// color. Anything that is not low, min or mid falls through to high.
			if (value.IsLow || value.IsMin)
				return Application.Context.Resources.GetColor(Resource.Color.intensity_low);

			if (value.IsMid)
				return Application.Context.Resources.GetColor(Resource.Color.intensity_mid);

			return Application.Context.Resources.GetColor(Resource.Color.intensity_high);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
