using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Converters
{
    // An elevation in metres as a label in metres or feet, as the unit setting asks.
    public class ElevationLabelConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var metres = System.Convert.ToDouble(value);

            if (Globals.Settings.UnitSetting == (int)UnitSetting.Metric)
                return string.Format("{0:0} m", metres);

            return string.Format("{0:0} ft", metres * 3.2808399);
        }
    }
}
