using System;
using System.Globalization;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform.Converters;

namespace GarveRex.Portable.Converter
{
	/// <summary>
	/// Turns meters into km or miles for display. The parameter is a '|'-separated list of flags;
	/// without "metric" the divisor is meters per mile.
	/// </summary>
	public class LengthConverter : SettingsAwareConverter, IMvxValueConverter
	{	
		private double _metricFactor = 1000;
		public string Fallback { get; set; }

		public double MetricFactor 
		{ 
			get { return this._metricFactor; }
			set { this._metricFactor = value; }
		}
		public virtual object Convert (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			var parameters = SettingsAwareSplitParameter (parameter);
			double metricFactor = MetricFactor;
			// "intervallength" sets the metric divisor to 1, so metric values stay in meters.
			if (parameters.Contains ("intervallength")) {
				metricFactor = 1;
			}
			double factor = parameters.Contains ("metric") ? metricFactor : 1609.344;

			// Null gives Fallback, which is itself null unless set.
			if (value == null) { return Fallback; }

			double dvalue;
			if (value is int) {
				dvalue = (int)value;
			} else {
				// Anything other than a boxed int must be a boxed double; any other type throws
				// InvalidCastException here.
				dvalue = (double)value;
			}
			var valueInNewUnits = dvalue / factor;

			if (parameters.Contains("rounddown1")) {
				// Truncates rather than rounds: 1.29 gives 1.2, and -1.29 gives -1.2.
				valueInNewUnits = (int)(valueInNewUnits * 10) / 10.0;
			}

			if (parameters.Contains("rounddown2")) {
				valueInNewUnits = (int)(valueInNewUnits * 100) / 100.0;
			}
		
			if (parameters.Contains ("rounddown2unit")) {
				valueInNewUnits = (int)(valueInNewUnits * 100) / 100.0;
				string unit = parameters.Contains ("metric") ? "km" : "mi";
				// These two flags return a string. The other paths return a double, or an int for
				// large diary distances.
				return string.Format ("{0} {1}", valueInNewUnits, unit);
			}
			if (parameters.Contains ("mileage")) {
				valueInNewUnits = (int)(valueInNewUnits * 100) / 100.0;
				string unit = parameters.Contains ("metric") ? "km" : "mi";
				return string.Format ("mileage: {0} {1}", valueInNewUnits, unit);
			}
			// Fewer decimals as the value grows: 3.456 gives 3.45, 34.56 gives 34.5, 345.6 gives
			// 345 as an int.
			if (parameters.Contains ("diarylistdistance")) {
				if (valueInNewUnits < 10) {
					valueInNewUnits = (int)(valueInNewUnits * 100) / 100.0;
				} else if (valueInNewUnits < 100) {
					valueInNewUnits = (int)(valueInNewUnits * 10) / 10.0;
				} else {
					return (int)valueInNewUnits;
				}
			}
			return valueInNewUnits;
		}
		
		public object ConvertBack (object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			var parameters = SettingsAwareSplitParameter (parameter);
			double metricFactor = MetricFactor;
			if (parameters.Contains ("intervallength")) {
				metricFactor = 1;
			}

			double factor = parameters.Contains("metric") ? metricFactor : 1609.344;

            decimal number = 0;
            string valuestr = value as string;
            if (!string.IsNullOrEmpty(valuestr))
            {
                // A failed parse leaves number at 0, so unreadable text converts back to 0.
                decimal.TryParse(valuestr, out number);
            }

            // The sign is dropped: "-2" imperial gives 3218.688, the same as "2".
            return Math.Abs((double)number * factor);
		}
		
		/// <summary>
		/// Based on distance, produce a nice string representation.  Useful for displaying intervals that don't come in round, uniform measures.
		/// </summary>
        public static string DistanceToDescription(double distance, bool useMetricAsDefault = true, double metricBaseUnit = 10, double feetBaseUnit = 100)
        {
            // Given a distance (in meters), some basic checks

            // Distance to the nearest whole km or mile
            var DistanceInKm = 1000 * LengthConverter.DistanceToNearestInteger(distance / 1000);
            // These hold how far, in meters, the distance is from the nearest whole km or mile,
            // not the length in those units. For example, 5000 m gives 0 for km and about 172 for
            // miles.
            var DistanceInMiles = 1609.344 * LengthConverter.DistanceToNearestInteger(distance / 1609.344);

            // Distance to the nearest multiple of the base units
            var DistanceInNiceUnits = metricBaseUnit * DistanceToNearestInteger(distance / metricBaseUnit);
			// distance * 10 / 3 approximates meters to feet, counted in steps of feetBaseUnit.
			var DistanceInNiceFeetUnits = feetBaseUnit * DistanceToNearestInteger(distance * 10 / (3 * feetBaseUnit));

			// Perhaps we're using non-standard lengths, but SMALL lengths            
			if (distance <= 900 && DistanceInMiles > DistanceInNiceFeetUnits && !useMetricAsDefault) {
				// For example, 100 m with a base of 100 gives 333.3 / 100, which rounds to 3, so
				// "300ft".
				return String.Format("{0:0}ft", Math.Round(distance * 10 / (3 * feetBaseUnit)) * feetBaseUnit);
			}

			// Perhaps we're using non-standard lengths, but SMALL lengths
			if ((DistanceInNiceUnits < DistanceInMiles && distance <= 3000) && useMetricAsDefault) {
				// For example, 404 m with a base of 10 gives "400m".
				return String.Format("{0:0}m", Math.Round(distance / metricBaseUnit) * metricBaseUnit);
			}

			// closer to a whole number of km than of miles
			if (DistanceInKm < DistanceInMiles && DistanceInKm < 15) {
				// Within 15 m of a whole km and nearer to it than to a whole mile: 5000 m gives
				// "5K".
				return String.Format("{0:0}K", distance / 1000);
			}

            // close to a whole number of miles
			if (DistanceInMiles < 15) {
                // Within 15 m of a whole mile: 1609 m gives "1mi".
                return String.Format("{0:0}mi", distance / 1609.344);
            }

            if (useMetricAsDefault) {
                // No round figure applies. 7300 m is 300 m from 7 km and about 746 m from 5 miles,
                // so it gives "7.3km".
                return String.Format("{0:0.##}km", distance / 1000);
            }
            return String.Format("{0:0.##}mi", distance / 1609.344);
		}

		/// <summary>
		/// Returns the absolute distance from x to the nearest integer.
		/// 
		/// Equivalent to |x - round(x)|
		/// </summary>
		/// <returns>The distance to the nearest integer.</returns>
		/// <param name="x">The value.</param>
		public static double DistanceToNearestInteger(double x)
		{
			// For example, 2.7 gives 0.3 and 2.5 gives 0.5, whichever way the tie rounds.
			return Math.Abs(x - Math.Round(x));
		}
	}
}
