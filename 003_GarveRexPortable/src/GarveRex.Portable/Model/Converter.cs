/*
 * Turns raw distances in metres and durations in whole seconds into short strings for display or
 * speech. Each distance method picks a unit by measuring how far the value sits from a whole
 * number of kilometres, miles, base metres or base feet, using DistanceToNearestInteger for each
 * of these offsets. The speech overloads then rewrite the compact unit suffixes into spoken words,
 * so they depend on the exact suffixes the description methods emit. Every duration formatter
 * first splits its input through SecondsToHrsMinsSecs, then picks a layout by whether hours,
 * minutes and seconds are zero, one or more.
 */
using System;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// All members are static and keep no state, so they can be called in any order.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// Gives a value in [0, 0.5], which callers multiply by the unit to get an offset in
        /// metres; 8046.72 / 1609.344 = 5.0 gives 0, and 10000 / 1609.344 = 6.2137 gives 0.2137.
        /// </summary>
        public static double DistanceToNearestInteger (double x)
        {
            // Returns the difference between x and the nearest integer
            return Math.Abs (x - Math.Round (x));
        }

        /// <summary>
        /// Picks a unit with distanceToDescription, then spells it out; the defaults round metres
        /// to multiples of 10 and feet to multiples of 100.
        /// </summary>
        public static string distanceToSpeechSynthesiserDescription (double distance, bool useMetricAsDefault = true, double metricBaseUnit=10.0, double feetBaseUnit=100.0)
        {
            return distanceToSpeechSynthesiserDescription (distanceToDescription (distance, useMetricAsDefault, metricBaseUnit, feetBaseUnit));
        }
    
        /// <summary>
        /// Like the overload above, but the unit follows useMetricAsDefault alone, through
        /// distanceToDescriptionInsistOnUnits.
        /// </summary>
        public static string distanceToSpeechSynthesiserInsistOnUnits (double distance, bool useMetricAsDefault = true, double metricBaseUnit=10.0, double feetBaseUnit=100.0)
        {
            return distanceToSpeechSynthesiserDescription (distanceToDescriptionInsistOnUnits (distance, useMetricAsDefault, metricBaseUnit, feetBaseUnit));
        }
        public static string distanceToSpeechSynthesiserDescription (string message)
        {
            // Order matters: km is rewritten before 0m, so 10km becomes 10 kilometers and is not
            // also caught by the metre rule, and none of the inserted words contains a later
            // pattern.
            message = message.Replace ("mi", " miles");
            message = message.Replace ("km", " kilometers");
            // The metre and feet rules only match a 0 before the unit, which holds for the default
            // bases; for example, 250m becomes 250 meters and 1000ft becomes 1000 feet.
            message = message.Replace ("0m", "0 meters");
            message = message.Replace ("0ft", "0 feet");
            // 5K becomes 5 K.
            message = message.Replace ("K", " K");
            // Only an exact whole-string match is made singular, so a 1mi result reads 1 mile.
            if (message == "1 miles")
                message = "1 mile";
            return message;
        }

        /// <summary>
        /// Chooses kilometres or miles by whichever leaves the smaller offset, in metres, from a
        /// whole number of that unit. For example, 10000 m is 0 m from 10 km but 343.9 m from 6
        /// miles, giving 10K, while 8046.72 m is exactly 5 miles, giving 5mi. Equal offsets fall to
        /// miles.
        /// </summary>
        public static string distanceToDescriptionMiOrKm (double distance)
        {
            double metricFiveThreshold = 1000.0 * DistanceToNearestInteger (distance / 1000);
            double imperialFiveThreshold = (1609.344) * DistanceToNearestInteger (distance / (1609.344));
            if (metricFiveThreshold < imperialFiveThreshold) {
                return string.Format ("{0:#}K", distance / 1000);
            } else {
                return string.Format ("{0:#}mi", distance / 1609.344);
            }
        }

        /// <summary>
        /// Tests each format in turn and returns the first whose condition holds. feetBaseThreshold
        /// is an offset in feet, counting a metre as 10/3 feet; the other three thresholds are
        /// offsets in metres. In metric mode, 1234 m is 4 m from 1230 and 375.3 m from 1 mile, so
        /// it gives 1230m. Likewise, 4200 m is 200 m from 4 km and 628 m from 3 miles; both offsets
        /// exceed 15, so the result is 4.2km.
        /// </summary>
        public static string distanceToDescription (double distance, bool useMetricAsDefault = true, double metricBaseUnit=10.0, double feetBaseUnit=100.0)
        {
            double metricFiveThreshold = 1000.0 * DistanceToNearestInteger (distance / 1000);
            double imperialFiveThreshold = (1609.344) * DistanceToNearestInteger (distance / (1609.344));
            double metricBaseThreshold = metricBaseUnit * DistanceToNearestInteger (distance / metricBaseUnit);
            double feetBaseThreshold = feetBaseUnit * DistanceToNearestInteger (distance * 10 / (3 * feetBaseUnit));
            // Feet are used only for imperial requests up to 900 m. For example, 300 m is 3000/300
            // = 10 base units exactly, an offset of 0 ft against 300 m from a whole mile, so the
            // result is 1000ft.
            if (distance <= 900 && imperialFiveThreshold > feetBaseThreshold && !useMetricAsDefault) {
                return string.Format ("{0:0}ft", Math.Round (distance * 10 / (3 * feetBaseUnit)) * feetBaseUnit);
            }
            else if (metricBaseThreshold < imperialFiveThreshold && distance <= 3000 && useMetricAsDefault) {
                return string.Format ("{0:0}m", Math.Round (distance / metricBaseUnit) * metricBaseUnit);
            }
            else if (metricFiveThreshold < imperialFiveThreshold && metricFiveThreshold < 15 ) {
                return string.Format ("{0:0}K", distance / 1000);
            } else if (imperialFiveThreshold < 15 ) {
                return string.Format ("{0:0}mi", distance / 1609.344);
            }
            else if (useMetricAsDefault)
                return string.Format ("{0:0.##}km", distance / 1000);
            else
                return string.Format ("{0:0.##}mi", distance / 1609.344);
            
        }

        /// <summary>
        /// Uses the same thresholds, but every branch checks useMetricAsDefault, so metric mode
        /// yields only m, K or km and imperial mode only ft or mi. The closeness tests only choose
        /// between the whole-number form and the two-decimal form; in imperial mode, 5000 m is 172
        /// m from 3 miles, which exceeds 15, so it gives 3.11mi.
        /// </summary>
        public static string distanceToDescriptionInsistOnUnits (double distance, bool useMetricAsDefault = true, double metricBaseUnit=10.0, double feetBaseUnit=100.0)
        {
            double metricFiveThreshold = 1000.0 * DistanceToNearestInteger (distance / 1000);
            double imperialFiveThreshold = (1609.344) * DistanceToNearestInteger (distance / (1609.344));
            // No closeness test is applied here: every imperial distance up to 900 m is given in
            // feet, and every metric one up to 3000 m in metres.
            if (distance <= 900 && !useMetricAsDefault) {
                return string.Format ("{0:0}ft", Math.Round (distance * 10 / (3 * feetBaseUnit)) * feetBaseUnit);
            }
            else if (distance <= 3000 && useMetricAsDefault) {
                return string.Format ("{0:0}m", Math.Round (distance / metricBaseUnit) * metricBaseUnit);
            }
            else if (useMetricAsDefault && metricFiveThreshold < 15 ) {
                return string.Format ("{0:0}K", distance / 1000);
            } else if (!useMetricAsDefault && imperialFiveThreshold < 15 ) {
                return string.Format ("{0:0}mi", distance / 1609.344);
            }
            else if (useMetricAsDefault)
                return string.Format ("{0:0.##}km", distance / 1000);
            else
                return string.Format ("{0:0.##}mi", distance / 1609.344);
        
        }

        /// <summary>
        /// Minutes are always shown, so 5 s gives 0:05, 65 s gives 1:05 and 3725 s gives 1:02:05.
        /// </summary>
        public static string SecondsToHrMinSecShortFormatWithMinuteZeroes (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 0) {
                return string.Format ("{0:0}:{1:d2}:{2:d2}", hours, minutes, seconds);
            } else {
                return string.Format ("{0:0}:{1:d2}", minutes, seconds);
            }
        }

        /// <summary>
        /// Empty leading fields are dropped: 5 s gives 5, and 65 s gives 1:05.
        /// </summary>
        public static string SecondsToHrMinSecShortFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 0) {
                return string.Format ("{0:0}:{1:d2}:{2:d2}", hours, minutes, seconds);
            } else if (minutes > 0) {
                return string.Format ("{0:0}:{1:d2}", minutes, seconds);
            } else {
                return string.Format ("{0:d}", seconds);
            }
        }

        /// <summary>
        /// The unit labels stay the same whatever the count; 3725 s gives 1hr 2m 5s.
        /// </summary>
        public static string SecondsToHrMinSecMediumFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 0) {
                return string.Format ("{0:d}hr {1:d}m {2:d}s", hours, minutes, seconds);
            } else if (minutes > 0) {
                return string.Format ("{0:d}m {1:d}s", minutes, seconds);
            } else {
                return string.Format ("{0:d}s", seconds);
            }
        }

        /// <summary>
        /// Zero fields after the largest nonzero one are left off, but seconds appear only
        /// alongside minutes: 3725 gives 1hrs 2mins 5secs, 3605 gives 1hrs, and 0 gives 0secs.
        /// </summary>
        public static string SecondsToHrMinSecMediumLongFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 0 && minutes > 0 && seconds > 0) {
                return string.Format ("{0:d}hrs {1:d}mins {2:d}secs", hours, minutes, seconds);
            }
            else if (hours > 0 && minutes > 0) {
                return string.Format ("{0:d}hrs {1:d}mins", hours, minutes);
            }
            else if (hours > 0) {
                return string.Format ("{0:d}hrs", hours);
            }
            else if (minutes > 0 && seconds > 0) {
                return string.Format ("{0:d}mins {1:d}secs", minutes, seconds);
            }
            else if (minutes > 0) {
                return string.Format ("{0:d}mins", minutes);
            }
            else {
                return string.Format ("{0:d}secs", seconds);
            }
        }

        /// <summary>
        /// Seconds are dropped whenever there are hours, and exactly one hour takes hr: 3725 gives
        /// 1hr 2mins, 7200 gives 2hrs, and 125 gives 2mins 5secs.
        /// </summary>
        public static string SecondsToHrMinSecMediumLongHoursShortenedFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 1 && minutes > 0) {
                return string.Format ("{0:d}hrs {1:d}mins", hours, minutes);
            }
            else if (hours == 1 && minutes > 0) {
                return string.Format ("{0:d}hr {1:d}mins", hours, minutes);
            }
            else if (hours > 1 && minutes == 0) {
                return string.Format ("{0:d}hrs", hours);
            }
            else if (hours == 1 && minutes == 0) {
                return string.Format ("{0:d}hr", hours);
            }
            else if (minutes > 0 && seconds > 0) {
                return string.Format ("{0:d}mins {1:d}secs", minutes, seconds);
            }
            else if (minutes > 0 && seconds == 0) {
                return string.Format ("{0:d}mins", minutes);
            }
            else {
                return string.Format ("{0:d}secs", seconds);
            }
        }

        /// <summary>
        /// Clock style with a unit label, where the lowest field is dropped beside hours: 3725
        /// gives 1:02 hrs, 125 gives 2:05 mins, 60 gives 1 min, and 45 gives 45 secs.
        /// </summary>
        public static string SecondsToHrMinSecIntervalShortenedFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours >= 1 && minutes > 0 ) {
                return string.Format ("{0:d}:{1:d2} hrs", hours, minutes);
            }
            else if (hours > 1 && minutes == 0) {
                return string.Format ("{0:d} hrs", hours);
            }
            else if (hours == 1 && minutes == 0) {
                return string.Format ("{0:d} hr", hours);
            }
            else if (minutes >= 1 && seconds > 0) {
                return string.Format ("{0:d}:{1:d2} mins", minutes, seconds);
            }
            else if (minutes > 1 && seconds == 0) {
                return string.Format ("{0:d} mins", minutes);
            } else if (minutes == 1) {
                return string.Format ("{0:d} min", minutes);
            }
            else {
                return string.Format ("{0:d} secs", seconds);
            }
        }
        /// <summary>
        /// The custom 00 pattern pads with zeros like d2: 3725 gives 1:02:05, and 65 gives 1:05.
        /// </summary>
        public static string SecondsToHrMinSecIntervalVeryShortenedFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours >= 1) {
                return string.Format ("{0:d}:{1:00}:{2:00}", hours, minutes, seconds);
            } else {
                return string.Format ("{0:d}:{1:00}", minutes, seconds);
            }
        }
        /// <summary>
        /// Builds the phrase piece by piece, with each hour or minute part ending in a joiner, then
        /// cuts a trailing joiner. 3725 gives 1 hour, 2 minutes and 5 seconds; 3600 gives 1 hour;
        /// 3605 gives 1 hour and 5 seconds; 0 gives an empty string.
        /// </summary>
        public static string SecondsToHrMinSecLongFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            string longFormatLength = "";
            if (hours == 1)
                longFormatLength += "1 hour" + (minutes > 0 ? ", " : " and ");
            else if (hours > 0)
                longFormatLength += string.Format ("{0:d} hours", hours) + (minutes > 0 ? ", " : " and ");

            if (minutes == 1)
                longFormatLength += "1 minute and ";
            else if (minutes > 0)
                longFormatLength += string.Format ("{0:d} minutes and ", minutes);

            if (seconds == 1)
                longFormatLength += "1 second";
            else if (seconds > 0)
                longFormatLength += string.Format ("{0:d} seconds", seconds);

            // Five is the length of " and ".
            if (longFormatLength.EndsWith (" and ")) {
                longFormatLength = longFormatLength.Substring (0, longFormatLength.Length - 5);
            }

            return longFormatLength;
        }

        /// <summary>
        /// Exactly one minute or second takes the singular, and zero seconds print as 0 secs with a
        /// space. 3725 gives 1h 2m 5s, 125 gives 2mins 5secs, and 60 gives 1min 0 secs.
        /// </summary>
        public static string DiaryListFormat (int seconds)
        {
            int hours, minutes;
            seconds = SecondsToHrsMinsSecs (seconds, out hours, out minutes);
            if (hours > 0) {
                return string.Format ("{0:d}h {1:d}m {2:d}s", hours, minutes, seconds);
            } else if (minutes > 1 && seconds > 1) {
                return string.Format ("{0:d}mins {1:d}secs", minutes, seconds);
            } else if (minutes > 1 && seconds == 0) {
                return string.Format ("{0:d}mins 0 secs", minutes);
            } else if (minutes > 1 && seconds == 1) {
                return string.Format ("{0:d}mins {1:d}sec", minutes, seconds);
            } else if (minutes == 1 && seconds > 1) {
                return string.Format ("{0:d}min {1:d}secs", minutes, seconds);
            } else if (minutes == 1 && seconds == 1) {
                return string.Format ("{0:d}min {1:d}sec", minutes, seconds);
            } else if (minutes == 1 && seconds == 0) {
                return string.Format ("{0:d}min 0 secs", minutes);
            } else {
                return string.Format ("{0:d}secs", seconds);
            }
        }

        /// <summary>
        /// Splits with integer division and returns the leftover seconds: 3725 gives hours 1,
        /// minutes 2 and returns 5. C# division truncates toward zero, so a negative input gives
        /// fields that are zero or negative.
        /// </summary>
        private static int SecondsToHrsMinsSecs (int seconds, out int hours, out int minutes)
        {
            hours = seconds / 3600;
            seconds -= 3600 * hours;
            minutes = seconds / 60;
            seconds -= 60 * minutes;
            return seconds;
        }
    }
}
