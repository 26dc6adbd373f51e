using System;
using System.Globalization;
using MvvmCross.Platform.Converters;

namespace GarveRex.Droid.Converters
{
    // The average heart rate of a run in beats per minute; none measured shows a dash.
    public class AvgHeartRateConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var heartRate = System.Convert.ToInt32(value);
            return heartRate > 0 ? string.Format("{0} bpm", heartRate) : "-";
        }
    }
}
