/*
 * Maps a bound boolean to one of two fully opaque MvxColor values, the first for true and the
 * second for false. The Color plugin's base class turns the result into a platform color.
 */
using System;
using System.Globalization;
using MvvmCross.Plugins.Color;
using MvvmCross.Platform.UI;

namespace GarveRex.Droid.Converters
{
    public class BooleanToSelectionColorConverter
        : MvxColorValueConverter
    {
        protected override MvxColor Convert(object value, object parameter, CultureInfo culture)
        {
            return (bool) value ? new MvxColor(0xe0e0e0, 255) : new MvxColor(0xffffff, 255);
        }
    }
}
