/*
 * Maps the fixed "res:" key strings bound from view models to Android drawable resource ids, for
 * use as image sources. Keys must match exactly, including case and any ".png" ending, and a null
 * value throws at ToString.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;

namespace GarveRex.Droid.Converters
{
	public class StringToResourceConverter:
        MvxValueConverter
	{
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value.ToString())
		    {
			    case "res:ic_FAB_pause.png":
					return Resource.Drawable.ic_FAB_pause;

			    case "res:ic_FAB_play.png":
					return Resource.Drawable.ic_FAB_play;

			    case "res:ic_home_feedback_collapse":
					return Resource.Drawable.ic_home_feedback_collapse;

			    case "res:ic_home_feedback_expand":
					return Resource.Drawable.ic_home_feedback_expand;

                case "res:gear_shoes":
                    return Resource.Drawable.gear_shoes;

                case "res:gear_hmr":
                    return Resource.Drawable.gear_hmr;

                case "res:gear_other":
                    return Resource.Drawable.gear_other;
		    }

		    // Any key not listed above returns 0 rather than throwing.
		    return default(int);
        }
	}
}
